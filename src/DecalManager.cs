/*
 * An ObjectManager subclass with no members of its own, so it uses the inherited createObject.
 */
using UnityEngine;
using branoren;

public class DecalManager : ObjectManager
{

}
