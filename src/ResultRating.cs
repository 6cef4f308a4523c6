/*
 * Result ratings numbered in order, from Oops at 0 to Flawless at 8.
 */
using UnityEngine;

public enum ResultRating
{
    Oops        = 0,
    Close       = 1,
    OK          = 2,
    Good        = 3,
    Great       = 4,
    Impressive  = 5,
    Excellent   = 6,
    Perfect     = 7,
    Flawless    = 8,
}
