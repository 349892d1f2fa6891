using UnityEngine;

public class PlayerVisualBooster : MonoBehaviour
{
		public void HandleRemove ()
		{
				gameObject.Recycle ();
		}

		public void Setup (long t)
		{

				// The sprite arrives asynchronously, so a recycled object may receive an image
				// from an earlier Setup.
				SpriteRemoteManager.SetupRemoteSprite (BonusConfigMng.GetBonusConfig (t).imageUrl, (v, s) => {
						GetComponent <SpriteRenderer> ().sprite = v;
				});
		}

		public void UpdateXPosition (float x_)
		{
				gameObject.transform.localPosition = new Vector3 (x_, 0, 0);
		}
}
