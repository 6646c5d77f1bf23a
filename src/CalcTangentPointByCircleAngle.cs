/*
 * Editor context-menu helper that shows the first count children of this transform, places each at
 * MyTools.CalcTangentPointByCircleAngle(index, count, radius), and hides the rest.
 */
using UnityEngine;

public class CalcTangentPointByCircleAngle : MonoBehaviour
{
    public float radius;

    public int count;

    [ContextMenu("CalcTangentPointByCircleAngle")]
    public void Calc()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (i < count)
            {
                transform.GetChild(i).gameObject.SetActive(true);

                transform.GetChild(i).localPosition = MyTools.CalcTangentPointByCircleAngle(i, count, radius);
            }
            else
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
