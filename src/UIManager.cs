/*
 * Creates UI panels under the canvas root and hands them back to a pool. Start must run first: it
 * keeps UIRoot across scene loads, finds the UI camera and the canvas root, and loads the UIData
 * asset, and each create method does nothing while CanvasRoot is null. Each create first asks
 * LoaderPoolManager for a pooled instance by prefab name. If there is none, it copies a template
 * from _allViewPrefabPool with a new loader id, or else loads the prefab through BundleLoadManager
 * and stores it as a template. RemoveView sends a panel back to the pool or releases its loader.
 */
using Nova;
using Nova.Manager;
using UnityEngine;
using System.Collections.Generic;

public class UIManager : Singleton<UIManager>
{
    private const string _uiDataFileName = "Data/data_ui";
    public Camera UICamera { get; private set; }
    public Transform CanvasRoot { get; private set; }

    public UIData UIData { get; private set; }

    /// <summary>
    /// 事件脚本合集
    /// </summary>
    private UIViewActionRegister _uiViewActionRegister;

    public void Start()
    {
        // GameObject.Find only finds active objects by their exact name, so UIRoot, UICamera and
        // CanvasRoot must be active in the scene when Start runs.
        GameObject.DontDestroyOnLoad(GameObject.Find("UIRoot"));

        UICamera = GameObject.Find("UICamera").GetComponent<Camera>();
        CanvasRoot = GameObject.Find("CanvasRoot").transform;
        UIData = Resources.Load<UIData>(_uiDataFileName);
    }

    public UIViewActionRegister UIViewActionRegister
    {
        get
        {
            // Built on first access, and RegisterViewActions is called once at that point.
            if (_uiViewActionRegister == null)
            {
                _uiViewActionRegister = new UIViewActionRegister();
                _uiViewActionRegister.RegisterViewActions();
            }

            return _uiViewActionRegister;
        }
    }

    public Map<string, BaseViewAction> BaseViewActionDic { get; } = new Map<string, BaseViewAction>();
    Map<string, GameObject> _allViewPrefabPool = new Map<string, GameObject>();

    GameObject CacheView(GameObject prefab)
    {
        if (CanvasRoot == null || prefab == null)
        {
            Debug.Log("_uiRootPanel or prefab is null");
            return null;
        }

        // A template whose object has been destroyed compares equal to null under Unity's
        // overloaded ==, so its entry is dropped here and replaced below.
        if (_allViewPrefabPool.ContainsKey(prefab.name))
        {
            if (_allViewPrefabPool[prefab.name] == null)
                _allViewPrefabPool.Remove(prefab.name);
        }

        if (!_allViewPrefabPool.ContainsKey(prefab.name))
        {
            // Templates are keyed by the prefab object's own name, so the callers' later check by
            // the name taken from the path only passes when the loaded asset carries that same
            // name.
            _allViewPrefabPool.Add(prefab.name, prefab);
        }

        return _allViewPrefabPool[prefab.name];
    }

    /// <summary>
    /// Returns the T component on the created panel's object, or default for E_Invalid or a null
    /// CanvasRoot. A pooled panel is shown and reopened, and a new one gets OnCreateView with its
    /// loader id.
    /// </summary>
    public T CreateView<T>(UI_Type_Enum uiType) where T : BaseView
    {
        if (uiType == UI_Type_Enum.E_Invalid)
        {
            return default;
        }

        if (CanvasRoot != null)
        {
            GameObject prefab;
            BaseView view;
            int loaderID = 0;
            string prefabPath = PathTools.GetPathByUIType(uiType);
            string[] s = prefabPath.Split('/');
            string prefabName = s[s.Length - 1];
            
            //加载池里查询
            Transform poolLoaded = Singleton<LoaderPoolManager>.Get().Pop(prefabName, ref loaderID);
            if (poolLoaded != null)
            {
                prefab = poolLoaded.gameObject;
                // SetParent with false keeps the prefab's local position, rotation and scale
                // instead of its world pose, and SetAsLastSibling then draws the panel above the
                // other children of the canvas root.
                prefab.transform.SetParent(CanvasRoot, false);
                prefab.transform.SetAsLastSibling();
                
                view = prefab.GetComponent<BaseView>();
                view.ShowView();
                view.OnReOpen();
            }
            else
            {
                if (_allViewPrefabPool.ContainsKey(prefabName))
                {
                    prefab = GameObject.Instantiate<GameObject>(_allViewPrefabPool[prefabName]);
                    // The current value of the shared static counter becomes this copy's loader
                    // id, and the counter is incremented after that value is taken.
                    loaderID = BundleLoadManager.index++;
                }
                else
                {
                    LoadData loadData = Singleton<BundleLoadManager>.Get().Load(prefabPath, true);
                    // The loaded object is used as the panel itself, and through CacheView it also
                    // becomes the template that later creates copy.
                    prefab = (GameObject)loadData.assets;
                    loaderID = loadData.loaderId;
                    CacheView(prefab);
                    // CacheView runs before this check. With a null prefab it logs and stores
                    // nothing, and then this returns default.
                    if (prefab == null)
                    {
                        Debug.LogError("Create ViewName : " + prefabName + "is not exist in Hierarchy or Bundle, or Resources/UI !");
                        return default;
                    }
                    
                    if (!_allViewPrefabPool.ContainsKey(prefabName))
                    {
                        Debug.LogError("_allViewPrefabPool not contain prefabName = " + prefabName);
                        return default;
                    }
                }
                
                // Renaming removes the suffix that Instantiate adds, so the object's name matches
                // the key that RemoveView pushes under and that Pop is asked for.
                prefab.name = prefabName;
                if (!prefab.activeInHierarchy)
                    prefab.SetActive(true);
                prefab.transform.SetParent(CanvasRoot, false);
                prefab.transform.SetAsLastSibling();
                
                view = prefab.GetComponent<BaseView>();
                if (view != null)
                {
                    view.OnCreateView(loaderID);
                }
                else
                {
                    Debug.LogError("viewObj : '" + prefab.name + "' not contain BaseView Script");
                }
            }

            // If the panel's object has no T component, GetComponent returns null here.
            return view.GetComponent<T>();
        }

        return default;
    }

    /// <summary>
    /// 创建面板
    /// </summary>
    /// <param name="uiType"></param>
    /// <param name="requaireDestroy">非单例的UI是否需要进入prewarm队列</param>
    public BaseView PreCreateView(UI_Type_Enum uiType, bool requaireDestroy = true)
    {
        // Pops or loads a panel and calls OnPreCreateView on a new instance, without activating
        // it, moving it to the last sibling or calling ShowView. With requaireDestroy it then
        // calls PreDestroy; E_Invalid gives null.
        if (uiType == UI_Type_Enum.E_Invalid)
        {
            return null;
        }

        if (CanvasRoot != null)
        {
            GameObject prefab;
            BaseView view;
            int loaderID = 0;
            string prefabPath = PathTools.GetPathByUIType(uiType);
            string[] s = prefabPath.Split('/');
            string prefabName = s[s.Length - 1];
            
            //加载池里查询
            Transform poolLoaded = Singleton<LoaderPoolManager>.Get().Pop(prefabName, ref loaderID);
            if (poolLoaded != null)
            {
                prefab = poolLoaded.gameObject;
                prefab.transform.SetParent(CanvasRoot, false);
                prefab.transform.SetAsLastSibling();
                
                view = prefab.GetComponent<BaseView>();
            }
            else
            {
                if (_allViewPrefabPool.ContainsKey(prefabName))
                {
                    prefab = GameObject.Instantiate<GameObject>(_allViewPrefabPool[prefabName]);
                    loaderID = BundleLoadManager.index++;
                }
                else
                {
                    LoadData loadData = Singleton<BundleLoadManager>.Get().Load(prefabPath, true);
                    prefab = (GameObject)loadData.assets;
                    loaderID = loadData.loaderId;
                    CacheView(prefab);
                    if (prefab == null)
                    {
                        Debug.LogError("Create ViewName : " + prefabName + "is not exist in Hierarchy or Bundle, or Resources/UI !");
                    }
        
                    if (!_allViewPrefabPool.ContainsKey(prefabName))
                    {
                        Debug.LogError("_allViewPrefabPool not contain prefabName = " + prefabName);
                    }
                }
            
                prefab.name = prefabName;
                prefab.transform.SetParent(CanvasRoot, false);
                
                view = prefab.GetComponent<BaseView>();
                view.OnPreCreateView(loaderID);
            }
            
            // ReferenceEquals skips Unity's overloaded null check, so a view whose object was
            // destroyed but whose reference is still set also gets PreDestroy.
            if (requaireDestroy && !ReferenceEquals(view, null))
            {
                view.PreDestroy();
            }

            return view;
        }

        return null;
    }

    /// <summary>
    /// Follows the same steps as CreateView&lt;T&gt; but returns nothing; a pooled panel is shown
    /// and reopened, and the method returns early.
    /// </summary>
    public void CreateView(UI_Type_Enum uiType)
    {
        if (uiType == UI_Type_Enum.E_Invalid)
        {
            return;
        }

        if (CanvasRoot != null)
        {
            string prefabPath = PathTools.GetPathByUIType(uiType);
            string[] s = prefabPath.Split('/');
            string prefabName = s[s.Length - 1];

            //加载池里查询
            int loaderID = 0;
            Transform poolLoaded = Singleton<LoaderPoolManager>.Get().Pop(prefabName, ref loaderID);
            if (poolLoaded != null)
            {
                GameObject prefab = poolLoaded.gameObject;
                prefab.transform.SetParent(CanvasRoot, false);
                prefab.transform.SetAsLastSibling();

                BaseView view = prefab.GetComponent<BaseView>();
                view.ShowView();
                view.OnReOpen();
                return;
            }

            GameObject viewObj;
            if (_allViewPrefabPool.ContainsKey(prefabName))
            {
                viewObj = GameObject.Instantiate<GameObject>(_allViewPrefabPool[prefabName]);
                loaderID = BundleLoadManager.index++;
            }
            else
            {
                //有一个Bundle
                LoadData loadData = Singleton<BundleLoadManager>.Get().Load(prefabPath, true);
                viewObj = (GameObject)loadData.assets;
                loaderID = loadData.loaderId;
                CacheView(viewObj);
                if (viewObj == null)
                {
                    Debug.LogError("Create ViewName : " + prefabName + "is not exist in Hierarchy or Bundle, or Resources/UI !");
                }

                if (!_allViewPrefabPool.ContainsKey(prefabName))
                {
                    Debug.LogError("_allViewPrefabPool not contain prefabName = " + prefabName);
                }
            }

            viewObj.name = prefabName;

            if (!viewObj.activeInHierarchy)
                viewObj.SetActive(true);
            viewObj.transform.SetParent(CanvasRoot, false);
            viewObj.transform.SetAsLastSibling();
            BaseView viewClass = viewObj.GetComponent<BaseView>();
            if (viewClass != null)
            {
                viewClass.OnCreateView(loaderID);
            }
            else
            {
                Debug.LogError("viewObj : '" + viewObj.name + "' not contain BaseView Script");
            }
        }
    }
    
    
    


    /// <summary>
    /// 移除view--先关闭视图后移除
    /// </summary>
    public void RemoveView(BaseView view, bool isPushInPool = true)
    {
        // With isPushInPool the panel is pushed into the pool under its object name and loader id
        // before CloseView is called. Otherwise only its loader is released through
        // BundleLoadManager.
        if (view != null)
        {
            if (isPushInPool)
            {
                Singleton<LoaderPoolManager>.Get().PushUI(view.name, view.transform, view.LoaderId, EntityType.UI);
                view.CloseView();
            }
            else
            {
                Singleton<BundleLoadManager>.Get().ReleaseLoader(view.LoaderId);
            }
        }
    }
    
    public void Clear()
    {
        // Only the template cache is emptied. Pooled panels stay with LoaderPoolManager, and a
        // later create for a type with no pooled panel loads its prefab again through
        // BundleLoadManager.
        _allViewPrefabPool.Clear();
    }
}
