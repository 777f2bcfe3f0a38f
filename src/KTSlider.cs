using UnityEngine;

/// <summary>
/// The stamina bar: filled with the game time in seconds, drained by play time and by bites, and
/// raising SliderEmpty once when nothing is left.
/// </summary>
public class KTSlider : MonoBehaviour
{
    public UISlider slider;
    public event System.Action SliderEmpty;

    float maxValue;
    float currentValue;
    bool isEmpty;

    public void Init(int value)
    {
        maxValue = value;
        currentValue = value;
        isEmpty = false;
        ShowValue();
    }

    public void UpdateSlider()
    {
        ReduceValue(Time.deltaTime);
    }

    public void UpdateSliderValue(int value)
    {
        ReduceValue(value);
    }

    void ReduceValue(float value)
    {
        if (!isEmpty)
        {
            currentValue = Mathf.Clamp(currentValue - value, 0f, maxValue);
            ShowValue();
            if (currentValue <= 0f)
            {
                isEmpty = true;
                if (SliderEmpty != null)
                {
                    SliderEmpty();
                }
            }
        }
    }

    void ShowValue()
    {
        slider.value = maxValue > 0f ? currentValue / maxValue : 0f;
    }
}
