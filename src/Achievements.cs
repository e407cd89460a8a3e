/*
 * An empty class; SettingManager keeps a single static instance of it.
 */
using UnityEngine;
using branoren;

public class Achievements
{
}
