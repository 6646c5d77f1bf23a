/// <summary>
/// 界面类型, 路径见 PathTools
/// </summary>
public enum UI_Type_Enum
{
    E_Invalid,
    E_Game,
    E_SelectWarShip,
    E_SelectWeapon,
    E_Loading,
    E_Splash,
    E_SignIn,
    E_Victory,
    E_Privacy
}
