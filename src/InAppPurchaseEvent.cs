/*
 * A CustomEvent that carries a type string; three constants name the upgrade complete, cancel and
 * error outcomes.
 */
using System;
using UnityEngine;
using branoren;

public class InAppPurchaseEvent : CustomEvent
{
	public const String UPGRADE_COMLETE = "upgradeComplete";
	
	public const String UPGRADE_CANCEL = "upgradeCancel";
	
	public const String UPGRADE_ERROR = "upgradeError";
	
	public InAppPurchaseEvent(String type)
	    : base(type)
	{
	}
}
