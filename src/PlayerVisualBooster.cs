using UnityEngine;

public class PlayerVisualBooster : MonoBehaviour
{
		public void HandleRemove ()
		{
				gameObject.Recycle ();
		}

		string _imageUrl;

		public void Setup (long t)
		{

				// The sprite arrives asynchronously, so an image of an earlier Setup is dropped.
				_imageUrl = BonusConfigMng.GetBonusConfig (t).imageUrl;
				SpriteRemoteManager.SetupRemoteSprite (_imageUrl, (v, s) => {
						if (s == _imageUrl)
								GetComponent <SpriteRenderer> ().sprite = v;
				});
		}

		public void UpdateXPosition (float x_)
		{
				gameObject.transform.localPosition = new Vector3 (x_, 0, 0);
		}
}
