using UnityEngine;

public class algoritmTester : MonoBehaviour {

    public float resAngle;
    public float lengthSin;
    public float mul;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        resAngle = Angle(transform.position);
        lengthSin = transform.position.normalized.magnitude + Mathf.Sin(resAngle * mul);
    }

    /// <summary>
    /// Maps a direction to 0..1 by quadrant from the cosine x/len, without trigonometry. Example:
    /// (1,1) gives about 0.177; the origin gives 0.
    /// </summary>
    float Angle(Vector2 i) {

        float len = Mathf.Sqrt(i.x * i.x + i.y * i.y);
        if (len == 0)
            return 0f;
        float pseudoAngle = i.x / len;

        if (i.x > 0) // 0-x
        {
            if (i.y > 0) // 0-1
            {
                return pseudoAngle * 0.25f + 0f; // (0-0.25)
            }
            else
            {
                return (1f - pseudoAngle) * 0.25f + 0.25f; // (0.25 - 0.5)
            }

        }
        else // 1-x
        {
            if (i.y > 0) // 1-1
            {
                return 1 + pseudoAngle * 0.25f; // (0.75-1)
            }

            else
            {
                return 0.5f - pseudoAngle * 0.25f; // (0.5 - 0.75)
            }
        }
    }
}
