/*
 * Fills the inherited scroll popup request from a text asset before showing it. It prefers the
 * asset whose language code matches the current language and otherwise uses the default asset.
 */
using UnityEngine;

public class ButtonViewTextAssetScrollPopup : ButtonViewTextScrollPopup {
	
	public TextAsset mAsset;
	public I18NTextAsset[] mI18NAssets;
	
	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			bool changed = false;
			
			if(mI18NAssets != null && mI18NAssets.Length > 0)
			{
				string languageCode = NeoLanguageManager.GetLanguageCode();
				for(int i=0; i<mI18NAssets.Length; i++)
				{
					if(mI18NAssets[i].LanguageCode == languageCode)
					{
						if(mI18NAssets[i].Asset != null)
						{
							mRequest.Text = mI18NAssets[i].Asset.text;
							changed = true;
						}
						// The loop stops at the first matching language even when that entry's
						// asset is missing, leaving the default asset as the fallback.
						break;
					}
				}
			}
			
			if(!changed && mAsset != null)
			{
				mRequest.Text = mAsset.text;	
			}
			// The title is translated once and the flag cleared, since the request object is
			// reused on later presses and keeps the translated title.
			if(mRequest.UseTag)
			{
				mRequest.Title = NeoLanguageManager.Get(mRequest.Title);
				mRequest.UseTag = false;
			}
			TextScrollPopups.RequestPopup(mRequest);
		}
	}
}
