/*
 * A serializable slide entry; only texture is shown in the Inspector, and color starts as
 * transparent white.
 */
using System;
using UnityEngine;

[Serializable]
public class SlideData
{
	public Texture texture;
	[HideInInspector] public float rotation;
	[HideInInspector] public Color color = new Color(1, 1, 1, 0);
	[HideInInspector] public Vector2 localPosition = Vector2.zero;
}
