/*
 * Base MonoBehaviour for module windows: AttributeManager calls one InitModule overload after
 * creating a window, storing the shared manager and panels. The two-argument overload leaves
 * _charInfoPanelManager unchanged.
 */
using UnityEngine;

/**
 * 模块窗口基类
 */ 
public class ModuleWindowBase : MonoBehaviour
{
	[HideInInspector]
	public AttributeManager _attributeManager;
	
	[HideInInspector]
	public KConnectPanel _connectPanel;
	
	[HideInInspector]
	public KCharInfoPanelManager _charInfoPanelManager;
	
	public virtual void InitModule(AttributeManager attribute, KConnectPanel connect)
	{
		
		_attributeManager = attribute;
		_connectPanel = connect;
		
	}
	
	public virtual void InitModule(AttributeManager attribute, KConnectPanel connect, KCharInfoPanelManager charInfo)
	{
		
		_attributeManager = attribute;
		_connectPanel = connect;
		_charInfoPanelManager = charInfo;
		
	}
	
	/// <summary>
	/// Also catches destroyed Unity objects, which UnityEngine.Object's Equals reports as equal to
	/// null.
	/// </summary>
	protected static bool IsNull(object obj) { return obj == null || obj.Equals(null); }
}
