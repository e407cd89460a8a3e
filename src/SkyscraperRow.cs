/*
 * Base for one tower row of five columns. It tracks the element in each column, how many of each
 * type it holds and whether it carries a bonus or star. It gives subclasses helpers that add side
 * borders and obstacles; init and destroy do nothing unless overridden.
 */
using UnityEngine;
using branoren;

[AddComponentMenu("Scripts/Tower/SkyscraperRow")]
public class SkyscraperRow : MonoBehaviour
{			
	public const int COLUMN_COUNT			= 5;

	protected SkyscraperElement[] items		= new SkyscraperElement[COLUMN_COUNT];
		
	[HideInInspector]
	public bool containsBonus;
	
	[HideInInspector]
	public int[] itemCounts					= new int[SkyscraperElement.ItemCount];
	
	[HideInInspector]
	public int containsStarIndex			= -1;

	private string _state = "default";
	
	public virtual string state {
		get { return _state; }
		set { _state = value; }
	}
	
	protected void addBorderLeft(Transform parent)
	{
		SkyscraperController skyscraperController = SkyscraperController.instance;
								
		// Random.Range with ints excludes the upper bound, so left borders use list entries 0 or 1
		// and right borders 2 or 3, placed at x 9 and −1.
		int index = Random.Range(0, 2);

		GameObject item = ObjectPool.getInstance( skyscraperController.prefabBorderList[index] );
		item.transform.parent = parent;
		item.transform.localPosition = new Vector3(9, 0, 0);
	}
	
	protected void addBorderRight(Transform parent)	{
		
		SkyscraperController skyscraperController = SkyscraperController.instance;
		
		int index = Random.Range(2, 4);
		
		GameObject item = ObjectPool.getInstance( skyscraperController.prefabBorderList[index] );
		item.transform.parent = parent;
		item.transform.localPosition = new Vector3(-1, 0, 0);

	}
		
	protected void addObstacles()
	{
		Console.trace("SkyscrapperRow::addObstacles()");
		
		FallingManager fallingManager = SkyscraperController.getFallingManagerInstance();

		for (int i = 0; i < items.Length; i++)
		{			
			SkyscraperElement item = items[i];
			// Only empty columns can get a falling object, and the manager may return none.
			if (item.type == SkyscraperElement.EmptyItem)
			{				
				GameObject obj = fallingManager.createObject();
				if (obj)
				{
					Vector3 p = item.transform.position;
					obj.transform.localPosition = new Vector3(p.x, p.y, 0.4f);
				}				
			}
		}
	}
	
	public virtual void destroy()	{}
	
	public virtual void init(float[] probabilityScale, int rowIndex, bool allowBonus, bool allowObstacle) {}		
}
