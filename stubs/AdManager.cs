// Stand-in for the channels' ad SDKs (Oppo, Vivo, Mi, Meta): no ads are shown; each call prints a line,
// and a reward video calls back as one watched to its end.
using System;
using UnityEngine;

public enum ChannelType
{
    ChannelType_Oppo,
    ChannelType_Vivo,
    ChannelType_Mi,
    ChannelType_Meta
}

public class AdManager : MonoBehaviour
{
    public ChannelType CurrentChannel = ChannelType.ChannelType_Oppo;

    public void PlayRewardVideo(Action onRewarded)
    {
        Console.WriteLine("[ad] reward video watched");
        onRewarded?.Invoke();
    }

    public void PlayNative() => Console.WriteLine("[ad] native");
    public void PlayFullScreenVideo() => Console.WriteLine("[ad] full screen video");
    public void MoreGames() => Console.WriteLine("[ad] more games");
}
