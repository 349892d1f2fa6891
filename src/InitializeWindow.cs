/*
 * Shows a row of loading indicators. OnShow hides every check sprite, and SetChecked(i) swaps
 * entry i from its loading sprite to its check, so both lists must share indices.
 */
using System.Collections.Generic;
using UnityEngine;

public class InitializeWindow : BaseWindow
{
	public List<UISprite> _checks = new List<UISprite>();
	
	public List<UISprite> _loadings = new List<UISprite>();

	protected override void OnShow(BaseWindowOpenArgs args)
	{
		for(int i=0; i<_checks.Count; i++)
		{
			NGUITools.SetActive(_checks[i].gameObject, false);
		}
	}

	protected override void OnHide()
	{
	}
	
	public void SetChecked(int i)
	{
		NGUITools.SetActive(_checks[i].gameObject, true);
		NGUITools.SetActive(_loadings[i].gameObject, false);
	}
}
