/*
 * A MonoBehaviourDispatcher subclass that declares no members of its own.
 */
using UnityEngine;
using branoren;

public class StoreKitDecorator : MonoBehaviourDispatcher
{	
}
