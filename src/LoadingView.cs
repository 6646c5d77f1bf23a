/*
 * Loading overlay that raises its slider by Time.deltaTime each frame and closes itself through
 * Destroy once the value reaches 1, about one second with a 0–1 slider.
 */
using Nova;
using UnityEngine;
using UnityEngine.UI;

public class LoadingView : BaseView
{
    Slider progress;
    void Awake()
    {
        progress = GetChildComponent<Slider>("progress/slider");
        progress.onValueChanged.AddListener((value) => 
        {
            if (value >= 1)
            {
                Destroy();
            }
        });
    }
    protected override void OnInit()
    {
        // Resetting before base.OnInit makes a reopened view start from an empty bar.
        progress.value = 0;
        base.OnInit();
    }
    void Update()
    {
        progress.value += Time.deltaTime;
    }
}
