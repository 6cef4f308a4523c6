/*
 * XORs each character's code point with a repeating key. An on-screen field and button encrypt the
 * typed text in place, log it, and append it to a file under the data path.
 */
using System.IO;
using UnityEngine;

public class StringEncryption : MonoBehaviour {
    private const string mKey = "Banana";
    private string mToEncrypt = "To Encrypt";

    public static string Encrypt(string data)
    {
        
        string retVal = string.Empty;

        for (int i = 0; i < data.Length; i++)
        {
            int nChar = char.ConvertToUtf32(data, i);
            // The key position wraps with key length; for example, with a six-character key,
            // position 7 uses key index 1.
            nChar ^= char.ConvertToUtf32(mKey, Wrap(i, mKey.Length));
            retVal += char.ConvertFromUtf32(nChar);
        }
        
        return retVal;

        
    }

    /// <summary>
    /// Brings value into the range 0 to max-1 by repeated subtraction or addition. max must be
    /// positive, or the loops never end.
    /// </summary>
    private static int Wrap(int value, int max)
    {

        while (value >= max)
            value -= max;
        while (value < 0)
            value += max;
        return value;
    }
    
    void OnGUI()
    {
        mToEncrypt = GUI.TextField(new Rect(Screen.width / 2f - 200, Screen.height / 2f - 50f, 400, 100), mToEncrypt);

        if (GUI.Button(new Rect(Screen.width / 2f - 50, Screen.height / 2f + 50f, 100, 100), "Encrypt"))
        {
            mToEncrypt = Encrypt(mToEncrypt);
            Debug.Log(mToEncrypt);
            StreamWriter sw = new StreamWriter(Application.dataPath + "/Encryption.txt", true);
            sw.WriteLine(mToEncrypt);
            sw.Flush();
            sw.Close();
        }
    }



}
