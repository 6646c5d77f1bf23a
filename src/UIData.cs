/*
 * Asset holding the grey material for disabled UI and the colours for button and sign-in states;
 * UIManager loads it from Resources at Data/data_ui and exposes it as UIData.
 */
using UnityEngine;

/// <summary>
/// UI显示数据
/// </summary>
[CreateAssetMenu(fileName = "data_ui", menuName = "UIData")]
[System.Serializable]
public class UIData : ScriptableObject
{
	[Header("UI灰色材质")]
	public Material Mat_UI_DisableState;

	[Header("Button选中状态")]
	public Color Color_UI_Button_ActiveState;

	[Header("Button未选中状态_白")]
	public Color Color_UI_Button_InactiveState_White;

	[Header("Button未选中状态_灰")]
	public Color Color_UI_Button_InactiveState_Grey;

	[Header("签到完成状态")]
	public Color Color_UI_Signin_ActiveState;

	[Header("签到未完成状态")] 
	public Color Color_UI_Signin_InactiveState;

	[Header("签到动画状态")] 
	public Color Color_UI_Signin_TweeningState;

}
