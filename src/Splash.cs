/*
 * Loads build scene index 1 one second after this object wakes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Splash : MonoBehaviour
{
    private void Awake() 
    {
        Invoke("GoToSC_DHR_MAIN", 1);       
    }

    private void GoToSC_DHR_MAIN()
    {
        SceneManager.LoadScene(1);
    }
}
