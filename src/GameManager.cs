/*
 * Runs one play session. On start it creates the E_Game view, spawns the selected warship prefab
 * and caches the camera and its parent. Each frame GameControl turns pointer drags into an eased
 * camera orbit around the ship, and taps or holds into damage effects; ShakeCamera then jitters
 * the camera parent. A damage type indexes DamageCD, DataManager's DamageDatas and DamageUnlock,
 * and sound ids. Type 6 fires continuously while held, and every other type fires once per tap.
 * Restart rebuilds the ship and resets cooldowns, effects, shake and camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameManager : SingletonMonoBehaviour<GameManager>
{
    /// <summary>
    /// 当前攻击类型(-1:未选中攻击类型)
    /// </summary>
    [Header("当前攻击类型(-1:未选中攻击类型)")]
    public int CurrentDamageType = -1;
    /// <summary>
    /// 当前时间缩放
    /// </summary>
    [Header("当前时间缩放")]
    public int TimeScale = 1;
    /// <summary>
    /// 镜头最低角度
    /// </summary>
    [Header("镜头最低角度")]
    public float yMinLimit = 10;
    /// <summary>
    /// 镜头最高角度
    /// </summary>
    [Header("镜头最高角度")]
    public float yMaxLimit = 80;
    /// <summary>
    /// 镜头转动速度(编辑器)
    /// </summary>
    [Header("镜头转动速度(编辑器)")]
    public float rotateSpeedOnEditor = 10;
    /// <summary>
    /// 镜头转动速度(手机)
    /// </summary>
    [Header("镜头转动速度(手机)")]
    public float rotateSpeedOnMobile = 0.5f;
    /// <summary>
    /// 镜头转动阈值
    /// </summary>
    [Header("镜头转动阈值")]
    public float rotateSpeedThreshold = 0.05f;
    /// <summary>
    /// 镜头晃动强度
    /// </summary>
    [Header("镜头晃动强度")]
    public float shakeStrength = 5;
    /// <summary>
    /// 镜头晃动时间
    /// </summary>
    [Header("镜头晃动时间")]
    public float shakeTime = 1f;

    #region 特效相关
    [Space]
    [Header("战舰爆炸特效")]
    public GameObject ExplosionFx;
    [Header("战舰部件损毁特效")]
    public GameObject DamageFx;
    #endregion

    #region 伤害类型状态相关
    /// <summary>
    /// 开启遮罩的伤害类型
    /// </summary>
    [HideInInspector]
    public bool[] DamageCD;
    #endregion

    #region 滚动相关
    /// <summary>
    /// While true, GameControl treats the pointer as released: the orbit speeds ease toward zero
    /// and any type 6 effect is hidden.
    /// </summary>
    [HideInInspector]
    public bool ScrollRectDraging = false;
    #endregion

    #region 战舰对象相关
    /// <summary>
    /// One-shot effects spawned by taps, kept so Restart can hide and drop them.
    /// </summary>
    private List<FxBase> damageFxList;
    /// <summary>
    /// The one live type 6 effect. It is spawned on the first frame of a hit and hidden and set to
    /// null on the first frame without one.
    /// </summary>
    private FxDamageLasting damage06;
    /// <summary>
    /// Set on a press that hits the ship while type 6 is selected, so that hold fires the effect
    /// instead of orbiting the camera; cleared on release.
    /// </summary>
    private bool damage06BlockCamera = false;                    //破损06镜头拦截
    /// <summary>
    /// Set on every other press, so a hold that started off the ship cannot fire type 6 by sliding
    /// onto it; cleared on release.
    /// </summary>
    private bool damage06BlockWarship = false;                   //破损06战舰拦截
    #endregion

    /// <summary>
    /// Latched once a held pointer moves at least rotateSpeedThreshold in one frame; the next
    /// release then counts as the end of a drag, not a tap, and clears it.
    /// </summary>
    private bool isMoved;
    private float _rotateSpeed;
    private WarShip warship;                                //战舰
    private Transform mainCamera;                           //主镜头
    /// <summary>
    /// ShakeCamera moves this parent rather than the camera, so shake does not disturb the orbit
    /// kept on the camera's own transform.
    /// </summary>
    private Transform mainCameraRoot;                       //主镜头父节点

    #region 镜头控制相关
    private bool shaking = false;                           //正在摇晃
    /// <summary>
    /// Seconds of shake left, counting down from shakeTime.
    /// </summary>
    private float shakeTimer;
    /// <summary>
    /// Shake amplitude factor: 1 when a shake starts, falling linearly to 0 as shakeTimer runs out.
    /// </summary>
    private float shakeVibrato;

    /// <summary>
    /// Orbit speeds in degrees per second: X about the ship's up axis, Y about the camera's right
    /// axis. They ease toward the input, so the camera coasts after release.
    /// </summary>
    private float currentXSpeed = 0f;
    private float currentYSpeed = 0f;
    #endregion

    #region Mono
    private void Start()
    {
        InitGame();
    }

    private void Update()
    {
        GameControl();
        ShakeCamera();
    }
    #endregion

    #region 资源初始化
    private void InitGame()
    {
        // Starts with type 0 selected, overriding the -1 field default.
        CurrentDamageType = 0;
        _rotateSpeed = Application.isMobilePlatform ? rotateSpeedOnMobile : rotateSpeedOnEditor;
        UIManager.Get().CreateView(UI_Type_Enum.E_Game);
        warship = Instantiate(DataManager.Get().WarShipDatas[DataManager.Get().WarShip].Prefab);
        mainCamera = Camera.main.transform;
        mainCameraRoot = mainCamera.parent;
        // One cooldown flag per entry in DamageDatas, all false at start.
        DamageCD = new bool[DataManager.Get().DamageDatas.Length];
        damageFxList = new List<FxBase>();
    }
    #endregion

    #region 游戏主流程
    private void GameControl()
    {
        // Does nothing until a warship exists.
        if (warship != null)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // Only colliders on the WarShip layer within 100 units count; the hit collider's name
            // is later parsed as a part number.
            bool hit = Physics.Raycast(ray, out RaycastHit hitInfo, 100, LayerMask.GetMask("WarShip"));
            //移动端：一指手指为拖动; 点击为触摸开始
            bool pressState = Application.isMobilePlatform ? Input.touchCount > 0 : Input.GetMouseButton(0);
            // On mobile the UI test uses the first touch's fingerId; with no touch, uiState is
            // false.
            bool uiState = Application.isMobilePlatform ? Input.touchCount > 0 && EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId) : EventSystem.current.IsPointerOverGameObject();
            
            if(Input.GetMouseButtonDown(0))
            {
                if (CurrentDamageType == 6 && hit)
                    damage06BlockCamera = true;
                else
                    damage06BlockWarship = true;

            }
               
            float angle = MyTools.CheckAngle(mainCamera.localEulerAngles.x);
            if (!ScrollRectDraging && pressState && !uiState && !damage06BlockCamera)
            {
                // 获取鼠标移动的 x 和 y 轴的值
                float mouseX = Application.isMobilePlatform ? Input.GetTouch(0).deltaPosition.x : Input.GetAxis("Mouse X");
                float mouseY = Application.isMobilePlatform ? Input.GetTouch(0).deltaPosition.y : Input.GetAxis("Mouse Y");
                
                // Dividing by deltaTime turns this frame's drag into a speed, and Lerp with t =
                // deltaTime eases toward it. For example, speed 10, mouse X 0.1 and deltaTime 0.02
                // give a target of 50 degrees per second, and a current 0 becomes 1 this frame.
                currentXSpeed = Mathf.Lerp(currentXSpeed, _rotateSpeed * mouseX / Time.deltaTime, Time.deltaTime);
                currentYSpeed = Mathf.Lerp(currentYSpeed, -_rotateSpeed * mouseY / Time.deltaTime, Time.deltaTime);

                // Once set, isMoved stays true for the rest of the hold.
                if(!isMoved)
                    isMoved = (Mathf.Abs(mouseX) >= rotateSpeedThreshold || Mathf.Abs(mouseY) >= rotateSpeedThreshold);

                // At yMinLimit with mouseY >= 0, or at yMaxLimit with mouseY <= 0, vertical speed
                // is zeroed; input in the other direction still moves the camera.
                if (angle <= yMinLimit && mouseY >= 0)
                {
                    currentYSpeed = 0;
                }
                else if (angle >= yMaxLimit && mouseY <= 0)
                {
                    currentYSpeed = 0;
                }
            }
            else
            {
                //插值归零
                currentXSpeed = Mathf.Lerp(currentXSpeed,0,Time.deltaTime);
                // Without a valid press both speeds decay toward zero; at either pitch limit,
                // vertical motion stops at once.
                currentYSpeed = Mathf.Lerp(currentYSpeed, 0, Time.deltaTime);

                if (angle <= yMinLimit)
                    currentYSpeed = 0;
                else if (angle >= yMaxLimit)
                    currentYSpeed = 0;
            }

            // RotateAround turns the camera and moves it about the ship's position, keeping its
            // distance to that point.
            mainCamera.RotateAround(warship.transform.position, warship.transform.up, Time.deltaTime * currentXSpeed);
            mainCamera.RotateAround(warship.transform.position, mainCamera.right, Time.deltaTime * currentYSpeed);
            if (CurrentDamageType == 6)
            {
                if (!ScrollRectDraging && pressState && !uiState && !damage06BlockWarship && hit)
                {
                    Transform t = hitInfo.collider.transform;
                    // Spawned once per hold and reused on later frames. Its onLoop plays sound id
                    // CurrentDamageType * 2 + 1 (13 for type 6) and restarts the shake.
                    if (damage06 == null)
                    {
                        damage06 = FxManager.Get().SpawnFx(DataManager.Get().DamageDatas[CurrentDamageType].Fx, hitInfo.point, warship).GetComponent<FxDamageLasting>();
                        damage06.onLoop = () => 
                        {
                            SoundManager.Instance.PlaySound(CurrentDamageType * 2 + 1, false);

                            shaking = true;
                            shakeTimer = shakeTime;
                            shakeVibrato = 1;
                        };
                    }
                    // Collider names must be integers: part "3" becomes index 2, and int.Parse
                    // throws on a non-numeric name. The last argument points from the hit to a
                    // spot 2.5 units below the camera.
                    damage06.UpdateDamage(int.Parse(t.name)-1, t.position - hitInfo.point, hitInfo.point, mainCamera.position - mainCamera.up * 2.5f - hitInfo.point);
                    // The cooldown flag and the UpdateMask notification are set again on every
                    // frame the effect hits.
                    DamageCD[CurrentDamageType] = true;

                    UINotify.Get().SendNotification(UIEvent.UpdateMask, CurrentDamageType);
                }
                else
                {
                    // Any frame without a valid hit (released, over UI, off the ship or blocked)
                    // hides the effect and drops it, so the next hit spawns a fresh one.
                    if (damage06)
                    {
                        damage06.OnHide(true);
                        damage06 = null;
                    }
                }
            }
            else
            {
                if (Input.GetMouseButtonUp(0))
                {
                    // A release that ends a drag only clears isMoved and fires nothing.
                    if (isMoved)
                        isMoved = false;
                    else
                    {
                        if(!isMoved && !uiState)
                        {
                            // Fires only when a type is selected, unlocked in DamageUnlock and not
                            // on cooldown in DamageCD.
                            if (CurrentDamageType != -1 && DataManager.Get().DamageUnlock[CurrentDamageType] && !DamageCD[CurrentDamageType])
                            {
                                if (hit)
                                {
                                    Debug.DrawLine(ray.origin, hitInfo.point, Color.green);
                                    Transform part = hitInfo.collider.transform;
                                    // The fire sound is type * 2 and the impact sound type * 2 +
                                    // 1; for example, type 2 plays 4 now and 5 when the delay
                                    // ends.
                                    SoundManager.Instance.PlaySound(CurrentDamageType * 2, false);
                                    FxBase fxBase = FxManager.Get().SpawnFx(DataManager.Get().DamageDatas[CurrentDamageType].Fx, DataManager.Get().DamageDatas[CurrentDamageType].DamageMode, hitInfo.point, mainCamera.position - hitInfo.point);
                                    // Damage and shake wait for the effect's delay callback,
                                    // which uses the type fired by this tap.
                                    int damageType = CurrentDamageType;
                                    // part and hitInfo are captured now, so the damage lands on
                                    // the tapped part even if the camera moves during the delay.
                                    fxBase.onDelay = () =>
                                    {
                                        SoundManager.Instance.PlaySound(damageType * 2 + 1, false);
                                        warship.TakeDamage(int.Parse(part.name)-1, damageType, part.position - hitInfo.point);
                                        shaking = true;
                                        shakeTimer = shakeTime;
                                        shakeVibrato = 1;
                                    };
                                    damageFxList.Add(fxBase);
                                    DamageCD[CurrentDamageType] = true;
                                    
                                    UINotify.Get().SendNotification(UIEvent.UpdateMask, CurrentDamageType);
                                }
                            }
                        }
                    }
                }
            }

            // Release clears both type 6 blocks, whichever branch ran this frame.
            if(Input.GetMouseButtonUp(0))
            {
                damage06BlockCamera = false;
                damage06BlockWarship = false;
            }
        }
    }

    private void ShakeCamera()
    {
        if (shaking)
        {
            // The parent's world position becomes a random point within radius shakeStrength *
            // shakeVibrato; for example, strength 5 with vibrato 0.4 gives radius 2.
            mainCameraRoot.position = UnityEngine.Random.insideUnitSphere * shakeStrength * shakeVibrato;
            shakeTimer -= Time.deltaTime;
            shakeVibrato = shakeTimer / shakeTime;
            // When time runs out, the parent goes back to the world origin.
            if(shakeTimer <= 0)
            {
                shakeTimer = 0;
                shaking = false;
                mainCameraRoot.position = Vector3.zero;
            }
        }
    }

    public void Restart()
    {
        //销毁战舰
        if (warship != null)
        {
            // The old ship is removed through DestroyWarShip before a new one is made from the
            // same DataManager selection.
            warship.DestroyWarShip();
            warship = null;
        }
        //重建战舰
        warship = Instantiate(DataManager.Get().WarShipDatas[DataManager.Get().WarShip].Prefab);
        //清空CD
        for (int i = 0; i < DamageCD.Length; i++)
            DamageCD[i] = false;
        //销毁特效
        for(int i = damageFxList.Count-1;i>=0;i--)
        {
            // The loop walks backwards so removing entry i keeps lower indexes valid. Null entries
            // are skipped and left in the list, and only active effects are hidden.
            if (damageFxList[i] == null)
                continue;
            if (damageFxList[i].gameObject.activeSelf)
                damageFxList[i].OnHideImmediate(true);

            damageFxList.Remove(damageFxList[i]);
        }
        //清空震动
        shakeTimer = 0;
        shaking = false;
        //停止镜头转动
        currentXSpeed = 0;
        currentYSpeed = 0;
        //重置镜头位置
        mainCameraRoot.position = Vector3.zero;
        // The camera returns to local (0, 10, -70) with no rotation, under a parent back at the
        // origin.
        mainCamera.localPosition = new Vector3(0, 10, -70);
        mainCamera.localEulerAngles = Vector3.zero;
    }
    #endregion

    #region UI调用
    public void TimeScaleControl()
    {
        // Switches between 1 and 2; Time.timeScale scales Time.deltaTime, so orbit, easing and
        // shake all run at double speed.
        TimeScale = TimeScale == 1 ? 2 : 1;
        Time.timeScale = TimeScale;
    } 
    #endregion
}
