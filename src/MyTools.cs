/*
 * Math helpers: wraps an angle into -180..180 and picks evenly spaced points on a circle in the XY
 * plane.
 */
using UnityEngine;

public static class MyTools
{
    /// <summary>
    /// 角度转换到 -180~180
    /// </summary>
    public static float CheckAngle(float angle)
    {
        // E.g. 540 becomes 180 and is kept; -270 stays -270 after the remainder, then becomes 90.
        angle %= 360;
        if (angle > 180)
            angle -= 360;
        else if (angle < -180)
            angle += 360;
        return angle;
    }

    /// <summary>
    /// 圆上均分 count 个点, 取第 index 个(z = 0)
    /// </summary>
    public static Vector3 CalcTangentPointByCircleAngle(int index, int count, float radius)
    {
        float a = 2 * Mathf.PI * index / count;
        return new Vector3(Mathf.Cos(a) * radius, Mathf.Sin(a) * radius, 0);
    }
}
