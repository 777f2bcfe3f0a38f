/*
 * On start, reads and advances Controller's rain count, and activates one randomly chosen rain
 * effect when the count read was 5, 10, 15 and so on.
 */
using UnityEngine;

public class EffectsHandler : MonoBehaviour
{
    public GameObject[] rainEffects;

    private void Start()
    {
        PlaceRain();
    }

    void PlaceRain()
    {
        int count = Controller.GetRainCount();
        Controller.SetRainCount();
        if ((count % 5) == 0 && count > 1)
        {
            GameObject efx = rainEffects[Random.Range(0, rainEffects.Length)];
            efx.SetActive(true);
        }
    }
}
