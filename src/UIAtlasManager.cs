/*
 * Loads sprite atlases from Resources on the first request for each type and caches them by type,
 * so later sprite lookups reuse the loaded atlas.
 */
using Nova;
using UnityEngine;
using UnityEngine.U2D;

public class UIAtlasManager : Singleton<UIAtlasManager>
{
    private string atlasResourcePath = "Atlas/"; //图集资源路径
    private Map<UIAtlasType, SpriteAtlas> spriteAtlasList = new Map<UIAtlasType, SpriteAtlas>(); //图集列表

    /// <summary>
    /// 根据类型规则获取图集中的某个图片
    /// </summary>
    /// <returns></returns>
    public Sprite GetSprite(UIAtlasType uiAtlas, string spriteName)
    {
        if (!spriteAtlasList.ContainsKey(uiAtlas))
        {
            // UIAtlas_Building loads Atlas/atlas_building. The result is stored even when the load
            // finds nothing, so that type is not loaded again.
            SpriteAtlas spriteAtlas = Resources.Load<SpriteAtlas>(atlasResourcePath + GetAtlasName(uiAtlas));
            spriteAtlasList.Add(uiAtlas, spriteAtlas);
        }

        return spriteAtlasList[uiAtlas].GetSprite(spriteName);
    }

    private string GetAtlasName(UIAtlasType uiAtlas)
    {
        if (uiAtlas == UIAtlasType.UIAtlas_Building)
        {
            return "atlas_building";
        }

        return "";
    }
}
