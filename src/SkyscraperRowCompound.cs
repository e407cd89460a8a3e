/*
 * Fills a row column by column with randomly chosen element types and at most one bonus. destroy
 * returns everything to the pool and clears the counters, so a pooled row can be initialised
 * again.
 */
using UnityEngine;
using branoren;

[AddComponentMenu("Scripts/Tower/SkyscraperRowCompound")]
public class SkyscraperRowCompound : SkyscraperRow
{			
	public override void destroy()
	{					
		containsBonus = false;
		containsStarIndex = -1;
		for (int i = 0; i < items.Length; i++) items[i] = null;
		for (int i = 0; i < itemCounts.Length; i++) itemCounts[i] = 0;

		// Goes backwards so the indexes of children still to visit stay valid if pooling detaches
		// each one.
		for (int i = transform.childCount - 1; i >= 0; i--)
		{
			Transform child = transform.GetChild(i);	
						
			ObjectPool.poolInstance(child.gameObject);
		}								
	}

	public override void init(float[] probabilityScale, int rowIndex, bool allowBonus, bool allowObstacle)
	{
		SkyscraperController skyscraper = SkyscraperController.instance;
						
		for (int i = 0; i < items.Length; i++)
		{			
			int type;

			// Each test draws its own Random.value and runs only if the ones before failed. A hole
			// needs none in this or the previous row; balconies and drawers allow two per row and
			// none right after a rotator. Rows without obstacles, such as the first, are all
			// empty.
			if (allowObstacle)
			{
				if (skyscraper.prevRow.itemCounts[SkyscraperElement.HoleItem] == 0 && itemCounts[SkyscraperElement.HoleItem] < 1 && Random.value < probabilityScale[SkyscraperElement.HoleItem] ) 
					type = SkyscraperElement.HoleItem;
				else if (!(skyscraper.prevRow is SkyscraperRowRotator) && itemCounts[SkyscraperElement.Balcony] < 2 && Random.value < probabilityScale[SkyscraperElement.Balcony]) 
					type = SkyscraperElement.Balcony;		
				else if (!(skyscraper.prevRow is SkyscraperRowRotator) && itemCounts[SkyscraperElement.DrawerItem] < 2 && Random.value < probabilityScale[SkyscraperElement.DrawerItem]) 
					type = SkyscraperElement.DrawerItem;
				else
					type = SkyscraperElement.EmptyItem;
			}
			else
				type = SkyscraperElement.EmptyItem;
				
			GameObject prefab;
			
			if (type == SkyscraperElement.EmptyItem)
			{
				
				bool hasBonus = false;
						
				// At most one bonus per row, and none right after a row with a bonus. createObject
				// gets true when the previous row's star sat in this same column.
				if (allowBonus && !containsBonus && containsStarIndex == -1 && !skyscraper.prevRow.containsBonus)
				{
					BonusManager manager = SkyscraperController.getBonusManagerInstance();
					
					GameObject obj = manager.createObject(skyscraper.prevRow.containsStarIndex == i);						
					
					if (obj)
					{
						hasBonus = true;
		
						// The bonus sits at half the cell height at z 0.3, e.g. column 2 at (4,
						// 1.25).
						Vector3 start = new Vector3(SkyscraperElement.itemSize.x * i, SkyscraperElement.itemSize.y / 2, 0.3f);
						
						obj.transform.parent = transform;
						obj.transform.localPosition = start;
						
						BonusController bonusController = obj.GetComponent<BonusController>();
						if (bonusController.type == BonusController.Type.Star) containsStarIndex = i;
						else containsBonus = true;
					}
				}											
				
				// Plain cells vary by row: every eighth row alternates Element_1 and Element_4 by
				// column, other fourth rows alternate Element_2 and Element_1.
				if (hasBonus) prefab = ObjectPool.getInstance("Element_4");
				else if (rowIndex % 8 == 0)	
				{		
					if (i % 2 == 0)	prefab = ObjectPool.getInstance("Element_1");
					else			prefab = ObjectPool.getInstance("Element_4");
				}
				else if (rowIndex % 4 == 0) 
				{
					if (i % 2 == 0)	prefab = ObjectPool.getInstance("Element_2");
					else			prefab = ObjectPool.getInstance("Element_1");
				}
				else prefab = ObjectPool.getInstance("Element_1");
			}
			else
			{
				prefab = ObjectPool.getInstance( skyscraper.prefabElementList[ type ] );
			}

			prefab.transform.parent = transform;
			
			prefab.transform.localPosition = new Vector3(SkyscraperElement.itemSize.x * i, 0, 0);
			prefab.transform.localRotation = Quaternion.identity;
			
			items[i] = prefab.GetComponent<SkyscraperElement>();
			
			items[i].type = type;
			itemCounts[type]++;
			
			if (i == 0) 				addBorderLeft(transform);
			if (i == COLUMN_COUNT - 1) 	addBorderRight(transform);
		}
		
		addObstacles();
	}
	
	public override string ToString()
	{
		string content = string.Empty;
		
		// Writes column types comma-separated, e.g. "0,1,0,3,0".
		for (int i = 0; i < items.Length - 1; i++) {
			content += items[i].type + ",";
		}
		
		content += items[items.Length - 1].type;
		
		return content;
	}	
}
