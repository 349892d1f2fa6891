using UnityEngine;

public class SlowTime : MonoBehaviour 
{
	// Use this for initialization
	void Start () {
		// Time.timeScaleを0.2に設定
		float slowScale = .2f;	
		// Both physics steps below shrink by this factor, keeping physics updates per real second.
		Time.timeScale = slowScale;
		// 高速でプレイされるためTime.timeScaleを等倍に戻すと負荷がかかり、リズムが取りづらくなる。
		// これを対策するため耐物理演算の計算回数をスローの規定倍数にすることで緩和する。
		Time.fixedDeltaTime *= slowScale;
		Time.maximumDeltaTime *= slowScale;
	}
}
