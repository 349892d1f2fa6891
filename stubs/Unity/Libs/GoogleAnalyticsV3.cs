// Stand-in for GoogleAnalyticsV3: the game only holds a reference to the component and calls nothing on it.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour { }
