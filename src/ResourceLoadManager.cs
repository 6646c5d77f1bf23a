/*
 * Keeps name-keyed caches so each asset is loaded once. Meshes, textures and audio clips come from
 * BundleLoadManager, with their loader ids stored alongside; shaders come from Shader.Find, and
 * materials are only looked up. Clear hands the stored loader ids back and empties the caches,
 * except the shader cache, which it leaves as is.
 */
using System.Collections.Generic;
using UnityEngine;
using Nova;
using Nova.Manager;

public class ResourceLoadManager : Singleton<ResourceLoadManager>
{
    #region 缓存容器
    //网格                                      场景中网格管理:网格缓存索引
    public Map<string, int> MeshLoaderIdCacheMap = new Map<string, int>();
    //网格                                      缓存网格
    public Map<string, GameObject> MeshCacheMap = new Map<string, GameObject>();
    //材质                                      缓存材质
    public Map<string, KeyValuePair<Material, bool>> MaterialCacheMap = new Map<string, KeyValuePair<Material, bool>>();
    //贴图                                      场景中贴图管理:贴图缓存索引
    public Map<string, int> TextureLoaderIdCacheMap = new Map<string, int>();
    //贴图                                      缓存贴图
    public Map<string, Texture> TextureCacheMap = new Map<string, Texture>();
    //着色器                                    着色器map
    public Map<string, Shader> ShaderCacheMap = new Map<string, Shader>();
    //音效片段                                   场景中音效片段管理:音效片段缓存索引
    public Map<string, AudioClip> AudioCacheMap = new Map<string, AudioClip>();
    /// <summary>
    /// Loader ids of cached audio clips, released one by one in Clear.
    /// </summary>
    public Map<string, int> AudioLoaderIdCacheMap = new Map<string, int>();
    #endregion

    #region 资源读取
    #region 网格
    public GameObject GetMesh(string meshName)
    {
        // 如果不存在就读取
        if (!MeshCacheMap.ContainsKey(meshName))
        {
            // 从ab包读取Mesh
            var mesh = BundleLoadManager.Get().Load($"Obj/{meshName}", true);
            // The asset is cast straight to GameObject, so any other asset type throws
            // InvalidCastException; for example, name "Hull" loads "Obj/Hull".
            GameObject meshObj = (GameObject)mesh.assets;
            // 挂载到资源obj下
            Util.SetParent(meshObj.transform, LoaderPoolManager.Get().GetPoolTypeParent(EntityType.Resource).transform);
            // The cached object sits inactive under the Resource pool parent; later calls return
            // this same instance.
            meshObj.SetActive(false);
            // 缓存mesh
            MeshCacheMap.Add(meshName, meshObj);
            // 缓存id
            MeshLoaderIdCacheMap.Add(meshName, mesh.loaderId);
            return meshObj;
        }
        return MeshCacheMap[meshName];
    } 
    #endregion

    #region 材质
    public KeyValuePair<Material, bool> GetMaterial(string materialName)
    {
        if (!MaterialCacheMap.ContainsKey(materialName))
        {
            // An unknown name gets a new Mobile/Diffuse material flagged false. It is not cached,
            // so each miss builds another Material.
            return new KeyValuePair<Material, bool>(new Material(Shader.Find("Mobile/Diffuse")), false);
        }
        return MaterialCacheMap[materialName];
    } 
    #endregion

    #region 贴图
    public Texture GetTexture(string textureName)
    {
        if (!TextureCacheMap.ContainsKey(textureName))
        {
            // Textures use the same Obj/ prefix as meshes; for example, "Deck" loads "Obj/Deck".
            var texture = BundleLoadManager.Get().Load($"Obj/{textureName}", true);
            Texture textureObj = (Texture)texture.assets;
            //缓存贴图和id
            TextureCacheMap.Add(textureName, textureObj);
            TextureLoaderIdCacheMap.Add(textureName, texture.loaderId);
            return textureObj;
        }
        return TextureCacheMap[textureName];
    } 
    #endregion

    #region 着色器
    public Shader GetShader(string shaderName)
    {
        if (!ShaderCacheMap.ContainsKey(shaderName))
        {
            // Shader.Find returns null for an unknown name, and that result is added to the cache
            // like any other.
            Shader shader = Shader.Find(shaderName);
            ShaderCacheMap.Add(shaderName, shader);
        }
        return ShaderCacheMap[shaderName];
    } 
    #endregion

    #region 音效片段
    public AudioClip GetAudioClip(string audioName)
    {
        if (!AudioCacheMap.ContainsKey(audioName))
        {
            // The audio name is used as the whole bundle path, with no Obj/ prefix.
            var clip = BundleLoadManager.Get().Load($"{audioName}", true);
            AudioClip clipObj = (AudioClip)clip.assets;
            AudioCacheMap.Add(audioName, clipObj);
            AudioLoaderIdCacheMap.Add(audioName, clip.loaderId);
            return clipObj;
        }
        return AudioCacheMap[audioName];
    }
    #endregion

    /// <summary>
    /// Each loader id is released before its map is cleared, since the id maps are this class's
    /// only record of what to release. Materials are dropped with no release.
    /// </summary>
    public void Clear()
    {
        #region 网格
        // 释放资源管理器中对缓存mesh的引用
        foreach(var keyValuePair in MeshLoaderIdCacheMap)
        {
            BundleLoadManager.Get().ReleaseLoader(keyValuePair.Value);
        }
        // 清除缓存
        MeshLoaderIdCacheMap.Clear();
        MeshCacheMap.Clear(); 
        #endregion

        #region 材质
        // 清除缓存
        MaterialCacheMap.Clear(); 
        #endregion

        #region 贴图
        // 释放资源管理器中对缓存贴图的引用
        foreach (var keyValuePair in TextureLoaderIdCacheMap)
        {
            BundleLoadManager.Get().ReleaseLoader(keyValuePair.Value);
        }
        // 清除缓存
        TextureLoaderIdCacheMap.Clear();
        TextureCacheMap.Clear(); 
        #endregion

        #region 音效片段
        // 释放资源管理器中对缓存音效片段的引用
        foreach (var keyValuePair in AudioLoaderIdCacheMap)
        {
            BundleLoadManager.Get().ReleaseLoader(keyValuePair.Value);
        }
        // 清除缓存
        AudioCacheMap.Clear();
        AudioLoaderIdCacheMap.Clear(); 
        #endregion
    }
    #endregion
}
