/*
 * Popup whose only behaviour is closing itself through Destroy when its confirm button is clicked.
 */
using Nova;
using UnityEngine.UI;

public class PrivacyView : BaseView
{
    private Button confirmbtn;

    private void Awake()
    {
        confirmbtn = GetChildComponent<Button>("popup/confirmbtn");
        confirmbtn.onClick.AddListener(() => Destroy());
    }
}
