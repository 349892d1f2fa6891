/*
 * A component with one GoogleAnalyticsV3 reference field and no behaviour of its own.
 */
using UnityEngine;

public class GoogleAnalMng : MonoBehaviour {
	
	public GoogleAnalyticsV3 googleAnalytics;
	
	
}
