/*
 * Builds one theme's section of the world map. It places a pooled LevelItem for each level along a
 * Bezier spline, spaced evenly by distance. It also registers each episode's first and last items
 * in the scene handler's static dictionaries. Setup does nothing once items exist, so callers must
 * call AbandonLevelItems before rebuilding.
 */
using UnityEngine;
using System.Collections.Generic;
using PriveLio.Diagnostics;

public class WorldMapTheme : MonoBehaviour
{
    public Data.Theme theme;
    public Transform levelContainer;
    public BezierSpline path;
    public GameObject bgGO;

    public Bounds BgBounds
    {
        get
        {
            return bgGO.GetComponent<Renderer>().bounds;
        }
    }
    
    public List<LevelItem> levelItems = new List<LevelItem>();
    
    
    public void Setup(Data.Theme theme)
    {
        Debugger.Assert(theme != null);
        // An already built theme is left as is.
        if (levelItems.Count > 0)
            return;

        this.theme = theme;

        Debugger.Assert(path != null);

        
        Vector3 offset = new Vector3(0,0.2f,-3);

        int numLevels = theme.levels.Length;

        // Spline distance between neighbouring items: with 11 levels the step is 0.1, so the items
        // sit at 0, 0.1, …, 1.0.
        float deltMag = 1.0f / (numLevels - 1);

        int counter = 0;

        bool broken = false;

        for (int i = 0; i < theme.episodes.Length; i++)
        {         
            for (int j = 0; j < theme.episodes[i].levels.Count; j++)
            {                
				// Building stops at the first level whose global number is past
				// WorldSceneHandler.lastLevel, leaving the rest of the theme without items.
				if (theme.baseIndex + theme.episodes[i].levels[j].Index + 1 > WorldSceneHandler.lastLevel)
				{
					broken = true;
					break;
				}

                // counter runs across all episodes, so positions continue along the path from one
                // episode to the next.
                Vector3 point = path.GetPointByDistance(counter * deltMag) + offset;

                LevelItem levelItem = BMPool.GetItem<LevelItem>("Level",levelContainer);

                levelItem.ResetObjects();
               
                // splinePos is kept so the character walk can interpolate along this path between
                // two items.
                levelItem.splinePos = counter * deltMag;

                levelItem.transform.position = point;

                Debugger.Assert(levelItem != null);
                levelItem.UpdateItem(theme,theme.episodes[i].levels[j]);


                if (j == 0)
                {
                    // Dictionary.Add throws on a duplicate episode, so these dictionaries must be
                    // cleared before a loaded theme is set up again.
                    WorldSceneHandler.episodeGateDic.Add(theme.episodes[i], levelItem);
                    levelItem.SetEpisodeGate(theme.episodes[i]); 
                }


                if (j == theme.episodes[i].levels.Count - 1)
                {
                    WorldSceneHandler.jewelBoxDic.Add(theme.episodes[i], levelItem);
                    levelItem.SetJewelBox(theme.episodes[i]); 
                }
                
                levelItems.Add(levelItem);
                counter++;
            }
			if (broken)
			{
				break;
			}
        }
    }

    public void AbandonLevelItems()
    {
        for (int i = 0; i < levelItems.Count; i++)
        {
            BMPool.Abandon(levelItems[i].gameObject);
        }
        levelItems.Clear();
    }

    /// <summary>
    /// Refreshes each placed item from its level's current data without moving or rebuilding it.
    /// </summary>
    public void UpdateLevel()
    {
        foreach (LevelItem levelItem in levelItems)
        {
            levelItem.UpdateItem(theme, levelItem.level);
        }
    }
}
