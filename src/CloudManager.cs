/*
 * Spawns pooled cloud prefabs as children of this object into eleven horizontal lanes, and the
 * clouds array records which lanes are taken. getRandomPosition marks a random free lane as taken
 * and throws when none is left. Start places six clouds at random x positions, Update adds one
 * more at x = -16 each time its timer passes, and removeAtLine frees a lane. The static instance
 * is set in Awake, and its getter throws before that.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using branoren;

public class CloudManager : ObjectManager
{
	private bool[] clouds = new bool[11];
	private float spawnInterval = 1f;
	private float counter = 0f;
	
	private static CloudManager _instance;
	public static CloudManager instance
	{
 		get 
		{ 
			if (_instance != null)
				return _instance;
			else
				throw new UnityException("CloudManager instance is not initialized.");
		}
	}

	public void Awake()
	{
		_instance = this;
	}

	public void Start()
	{
		while (transform.childCount > 0)
		{
			Transform child = transform.GetChild(0);
			ObjectPool.poolInstance(child.gameObject);
		}
		
		for (int i=0; i < 6; i++)
		{
			addObject(getRandomPosition(UnityEngine.Random.Range(-12f, 12f)));
		}
	}

	public void Update()
	{
		if (Time.timeScale == 0)
			return;

		if (counter > spawnInterval)
		{
			// The first spawn comes after one second, and later ones wait a random 4 to 8 seconds.
			// The timer restarts even when no lane is free.
			spawnInterval = UnityEngine.Random.Range(4f, 8f);
			counter = 0f;

			if (hasFreePlace())
			{
				addObject(getRandomPosition(-16f));
			}
		}

		counter += Time.deltaTime;
	}
	
	public void addObject(Vector3 position)
	{
		int index = UnityEngine.Random.Range(0, prefabList.Length);
		GameObject instance = ObjectPool.getInstance(prefabList[index]);
		instance.transform.parent = transform;
		instance.transform.localPosition = position;
		instance.transform.localRotation = Quaternion.identity;
	}
	
	public void removeAtLine(float y)
	{
		// Inverts the lane mapping y = index*2 - 11; for example, y = -1 gives (-1 + 11)/2 = 5.
		int lineIndex = (int)((y + 11) / 2f);
		clouds[lineIndex] = false;
	}

	private bool hasFreePlace()
	{
		for(int i=0; i < clouds.Length; i++)
		{
			if (clouds[i] == false)
				return true;
		}
		
		return false;
	}
	
	private Vector3 getRandomPosition(float xPosition)
	{	
		List<int> freePlaces = new List<int>();
		
		// Search free places
		int i;
		for (i=0; i<clouds.Length; i++)
		{
			if (clouds[i] == false)
			{
				freePlaces.Add(i);
			}
		}
		
		if (freePlaces.Count == 0)
		{
			throw new UnityException("Cannot add new cloud: no place.");
		}
	
		int index = UnityEngine.Random.Range(0, freePlaces.Count);
		int placeIndex = freePlaces[index];

		clouds[placeIndex] = true;

		Vector3 newPosition = new Vector3(xPosition, placeIndex * 2 - 11, 0);
		return newPosition;
	}
}
