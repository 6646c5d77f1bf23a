/*
 * Loads every WarShipData and DamageData asset from Resources when the singleton is first made,
 * then reads coins, current warship, unlock flags and sign-in counters from ES3, using defaults
 * for keys never saved. Each unlock array defaults to one flag per loaded asset, true where that
 * asset's price is zero or less.
 */
using System;
using UnityEngine;

/// <summary>
/// 游戏数据: 配置来自 Resources/Data, 存档来自 ES3
/// </summary>
public class DataManager : Singleton<DataManager>
{
    #region 配置
    public WarShipData[] WarShipDatas;
    public DamageData[] DamageDatas;
    #endregion

    #region 存档
    public int Coin;
    public int WarShip;                         //当前战舰(存档键 "Planet")
    public bool[] WarShipUnlock;
    public bool[] DamageUnlock;
    public int SignInRewardTime;                //上次签到的 DayOfYear
    public int SignInRewardTimes;               //已签到次数
    #endregion

    public DataManager()
    {
        WarShipDatas = Resources.LoadAll<WarShipData>("Data/WarShip");
        DamageDatas = Resources.LoadAll<DamageData>("Data/Damage");

        Coin = ES3.Load<int>("Coin", 0);
        WarShip = ES3.Load<int>("Planet", 0);
        // 价格 <= 0 默认解锁
        WarShipUnlock = ES3.Load<bool[]>("WarShipUnlock", Array.ConvertAll(WarShipDatas, d => d.Price <= 0));
        DamageUnlock = ES3.Load<bool[]>("DamageUnlock", Array.ConvertAll(DamageDatas, d => d.Price <= 0));
        SignInRewardTime = ES3.Load<int>("SignInRewardTime", 0);
        SignInRewardTimes = ES3.Load<int>("SignInRewardTimes", 0);
    }
}
