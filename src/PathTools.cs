/*
 * Maps each panel type to its prefab path under UI/ and declares the atlas types that
 * UIAtlasManager resolves.
 */
using UnityEngine;

/// <summary>
/// 路径
/// </summary>
public class PathTools
{
    public static string GetPathByUIType(UI_Type_Enum uiType)
    {
        // A type with no case falls through and returns this empty path. UIManager takes the text
        // after the last slash as the prefab name, so E_Game gives prefab_ui_gamepanel and an
        // empty path gives an empty name.
        string path = "";
        switch (uiType)
        {
            case UI_Type_Enum.E_Game:
                path = "UI/prefab_ui_gamepanel";
                break;
            case UI_Type_Enum.E_SelectWarShip:
                path = "UI/prefab_ui_selectwarshippanel";
                break;
            case UI_Type_Enum.E_SelectWeapon:
                path = "UI/prefab_ui_selectweaponpanel";
                break;
            case UI_Type_Enum.E_Loading:
                path = "UI/prefab_ui_loadingpanel";
                break;
            case UI_Type_Enum.E_Splash:
                path = "UI/prefab_ui_splashpanel";
                break;
            case UI_Type_Enum.E_SignIn:
                path = "UI/prefab_ui_signinpanel";
                break;
            case UI_Type_Enum.E_Victory:
                path = "UI/prefab_ui_victorypanel";
                break;
            case UI_Type_Enum.E_Privacy:
                path = "UI/prefab_ui_privacypanel";
                break;
        }

        return path;
    }

}

public enum UIAtlasType
{
    UIAtlas_Building,
}
