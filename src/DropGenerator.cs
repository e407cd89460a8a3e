/*
 * Stores items of any type, in the order they are added, in an untyped ArrayList.
 */
using System;
using System.Collections;
using UnityEngine;
using branoren;

public class DropGenerator
{
	private ArrayList itemList = new ArrayList();

	public DropGenerator()
	{
	}
	
	public void addItem(System.Object item)
	{
		itemList.Add(item);
	}
}
