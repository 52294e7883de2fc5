/*
 * Asks each active UIInventory under this object to refresh its stats.
 */
using UnityEngine;

public class FeStatusPanel : MonoBehaviour 
{
	public void UpdateStatus()
	{
		UIInventory[] uiInvs = gameObject.GetComponentsInChildren<UIInventory>();
		foreach (UIInventory uiInv in uiInvs)
		{
			uiInv.UpdateStats();
		}
	}
}
