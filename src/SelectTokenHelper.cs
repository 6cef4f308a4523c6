/*
 * Holds one purchase row's text fields and button, which GetTokensManager fills per product.
 */
using UnityEngine;

public class SelectTokenHelper : MonoBehaviour
{
	public SpriteText DESCRIPTION;
	public SpriteText HOWMUCH;
	public SpriteText TOTALSUM;
	public SpriteText THISMUCH;
	public SpriteText TITLE;

	public ButtonSelectTokenPurchase BSTP;
}
