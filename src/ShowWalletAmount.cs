using UnityEngine;

/// <summary>
/// Writes the balance only when it changes. -1 forces the first write unless the balance is -1.
/// </summary>
public class ShowWalletAmount : MonoBehaviour
{

	int mAmountOfTokens = -1;

	public SpriteText mText;

	// Use this for initialization
	void Start ()
	{
		// Falls back to a SpriteText on the same object. With none, nothing is ever written.
		if (mText == null)
		{
			mText = gameObject.GetComponent<SpriteText>();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (mText != null && mAmountOfTokens != Wallet.Credits)
		{
			mAmountOfTokens = Wallet.Credits;

			mText.Text = mAmountOfTokens.ToString();
		}
	}
}
