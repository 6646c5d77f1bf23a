/*
 * The start button creates the loading view, then loads scene_game by name, then destroys this
 * view, in that order.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SplashView : BaseView
{
    Button playbtn;

    private void Awake()
    {
        playbtn = this.GetChildComponent<Button>("startbtn");
        playbtn.onClick.AddListener(() => 
        {
            UIManager.Get().CreateView(UI_Type_Enum.E_Loading);

            SceneManager.LoadScene("scene_game");

            Destroy();
        });
    }
}
