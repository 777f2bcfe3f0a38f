// Stand-in for Energy Bar Toolkit: a bar that keeps its maximum and current values, and the 3D
// renderer's bar colour.
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
	public int valueMax;
	public int valueCurrent;

	public void SetValueMax(int value)
	{
		valueMax = value;
	}

	public void SetValueCurrent(int value)
	{
		valueCurrent = value;
	}
}

namespace EnergyBarToolkit
{
	public class FilledRenderer3D : MonoBehaviour
	{
		public Color textureBarColor;
	}
}
