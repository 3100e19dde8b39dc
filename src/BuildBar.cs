/*
 * Fills the attached UIProgressBar from 0 to 1 over a given build time, then raises increaseEnd
 * and disables itself so Update stops.
 */
using UnityEngine;

public class BuildBar : MonoBehaviour 
{
    UIProgressBar _bar;
    float _buildSpeed;

    void Awake()
    {
        _bar = GetComponent<UIProgressBar>();
    }

    void Update()
    {
        _bar.Value += Time.deltaTime * _buildSpeed;
        if (_bar.Value == 1.0f)
        {
            EndIncrease();
        }
    }

    public void StartIncrease(float buildTime)
    {
        // This is the fill rate per second, so the bar reaches 1 after buildTime seconds; a
        // buildTime of 4 gives 0.25 per second.
        _buildSpeed = 1.0f / buildTime;
        _bar.Value = 0.0f;
        enabled = true;
    }

    private void EndIncrease()
    {
        increaseEnd(_bar);
        enabled = false;
    }

    public void SetZero()
    {
        _bar.Value = 0.0f;
    }

    public delegate void IncreaseEndEventHandler(UIProgressBar bar);
    public event IncreaseEndEventHandler increaseEnd;
}
