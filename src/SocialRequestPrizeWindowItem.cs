/*
 * Shows one prize. Reset clears the icon and count, SetupCount writes the count with a leading '#'
 * (5 becomes "#5"), and SetupTexture sets the icon with its aspect ratio fixed.
 */
using UnityEngine;

public class SocialRequestPrizeWindowItem : MonoBehaviour {
    #region Constants
    #endregion

    #region Types and enums
    #endregion

    #region Variables
    [SerializeField]
    private UITexture _icon;
    [SerializeField]
    private UILabel _labelCount;
    #endregion

    #region Properties
    #endregion

    #region Unity lifecycle
    #endregion

    #region Public methods
    #endregion

    #region Private methods
    public void Reset () {
        _icon.mainTexture = null;
        _labelCount.text = string.Empty;
    }
    public void SetupCount ( int count ) {
        _labelCount.text = string.Format ( "#{0}", count );
    }
    public void SetupTexture ( Texture t ) {
        _icon.mainTexture = t;
        _icon.fixedAspect = true;
    }
    #endregion
}
