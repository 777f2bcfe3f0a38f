// Stand-in for NGUI: a label's text and a slider's fill (0..1), shown by the host's status.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = string.Empty;
}

public class UISlider : MonoBehaviour
{
	public float value = 1f;
}
