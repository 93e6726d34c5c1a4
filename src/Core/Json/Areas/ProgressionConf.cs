/*
 * Wraps a ProgressionDataJson and answers queries on chapter order and map nodes by searching its
 * lists in order, with the first entry whose name matches winning. Chapters form a chain through
 * previousChapterCompleted, and a chapter with an empty value starts a chain. GetNodeNumberToStart
 * walks that chain backwards, adding GetNodeCount for each earlier chapter, so each chapter name
 * is also looked up as a mapNodesSettings name. DeserializeNodesFromJson builds MapNodesSetting
 * lists from raw JSON text without touching the stored data.
 */
using System;
using JsonFx.Json;

using CoreUtils = ObnoNex.Utils.RenneZoUtils;
using UnityEngine;

namespace Core.Json.Areas
{
	public class ProgressionConf
	{
		private ProgressionDataJson data;
	
		public ProgressionConf(ProgressionDataJson data)
		{
			this.data = data;
		}

		public ProgressionDataJson ProgressionData {
			get {
				return this.data;
			}
		}

		/// <summary>
		/// Only an exact string.Empty counts as having no predecessor; a null
		/// previousChapterCompleted does not match, so such a chapter is not returned.
		/// </summary>
		public string[] GetFirstChapter()
		{
			System.Collections.Generic.List<string> temporalList = new System.Collections.Generic.List<string>();
			
			for(int i = 0; i < this.data.chapterSettings.Length; i++)
			{
				if(this.data.chapterSettings[i].previousChapterCompleted == string.Empty)
				{
					temporalList.Add(this.data.chapterSettings[i].name);
				}
			}
			
			return temporalList.ToArray();
		}
		
		public string[] GetChapters()
		{
			System.Collections.Generic.List<string> temporalList = new System.Collections.Generic.List<string>();
			
			for(int i = 0; i < this.data.chapterSettings.Length; i++)
			{
				temporalList.Add(this.data.chapterSettings[i].name);
			}
			
			return temporalList.ToArray();
		}
		
		/// <summary>
		/// Exact, case-sensitive name match; returns null when no chapter has that name.
		/// </summary>
		public ChapterSettings GetChapterInfo(string chapter)
		{
			for(int i = 0; i < this.data.chapterSettings.Length; i++)
			{
				if(this.data.chapterSettings[i].name == chapter)
				{
					return this.data.chapterSettings[i];
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Matches a progression by name and clamps an index past the end to the last node. With 5
		/// nodes, index 7 reads node 4. A negative index is not clamped. With no match it returns
		/// Vector3.zero, distance 0 and identity rotation.
		/// </summary>
		public Vector3 GetNodePosition(string progression, int index, out float distance, out Quaternion rotation)
		{
			distance = 0f;
			rotation = Quaternion.identity;

			for(int i = 0; i < this.data.mapNodesSettings.Count; i++)
			{
				if(this.data.mapNodesSettings[i].name == progression)
				{
					// Obtener el index
					int currentIndex = 0;

					if (index >= this.data.mapNodesSettings[i].nodesPosition.Count)
					{
						currentIndex = this.data.mapNodesSettings[i].nodesPosition.Count - 1;
					}
					else
					{
						currentIndex = index;
					}

					MapNodePosition node = this.data.mapNodesSettings[i].nodesPosition[currentIndex];
					
					distance = node.distance;
					// The x, y and z rotations are Euler angles in degrees.
					rotation = Quaternion.Euler(new Vector3(node.xRot, node.yRot, node.zRot));
					
					return new Vector3(node.xPos, node.yPos, node.zPos);
				}
			}
			
			return Vector3.zero;
		}
		
		/// <summary>
		/// The index is used as given, with no clamping, so it must lie within the matched
		/// setting's nodesPosition list.
		/// </summary>
		public float GetNodeDistance(string progression, int index)
		{
			for(int i = 0; i < this.data.mapNodesSettings.Count; i++)
			{
				if(this.data.mapNodesSettings[i].name == progression)
				{
					return this.data.mapNodesSettings[i].nodesPosition[index].distance;
				}
			}
			
			return 0f;
		}
		
		/// <summary>
		/// Expects the JSON root to be an array of objects, read by JsonFx as Dictionary&lt;string,
		/// object&gt;[]. Each named key is read with the dictionary indexer, so a missing key
		/// throws KeyNotFoundException.
		/// </summary>
		public System.Collections.Generic.List<MapNodesSetting> DeserializeNodesFromJson(string data)
		{
			var json = JsonFx.Json.JsonReader.Deserialize(data);
			System.Collections.Generic.List<MapNodesSetting> finalResult = new System.Collections.Generic.List<MapNodesSetting>();

			foreach (System.Collections.Generic.Dictionary<string, object> pSetting in (json as System.Collections.Generic.Dictionary<string, object>[]))
			{
				MapNodesSetting pNodesSetting = new MapNodesSetting();
				pNodesSetting.name = (string)pSetting["name"];
				// Numbers arrive as boxed objects of varying type, so each is turned into text and
				// parsed as a float.
				pNodesSetting.baseDistance = float.Parse(pSetting["baseDistance"].ToString());
				pNodesSetting.cameraStart = float.Parse(pSetting["cameraStart"].ToString());
				pNodesSetting.cameraEnd = float.Parse(pSetting["cameraEnd"].ToString());

				pNodesSetting.nodesPosition = new System.Collections.Generic.List<MapNodePosition>();

				// When nodesPosition is not an array of objects, the setting keeps an empty node
				// list instead of failing.
				if(pSetting["nodesPosition"].GetType() == typeof(System.Collections.Generic.Dictionary<string, object>[]))
				{
					foreach (System.Collections.Generic.Dictionary<string, object> pNodePosition in (pSetting["nodesPosition"] as System.Collections.Generic.Dictionary<string, object>[]))
					{
						MapNodePosition pMapNodePosition = new MapNodePosition();
						pMapNodePosition.distance = float.Parse(pNodePosition["distance"].ToString());
						pMapNodePosition.xPos = float.Parse(pNodePosition["xPos"].ToString());
						pMapNodePosition.yPos = float.Parse(pNodePosition["yPos"].ToString());
						pMapNodePosition.zPos = float.Parse(pNodePosition["zPos"].ToString());
						pMapNodePosition.xRot = float.Parse(pNodePosition["xRot"].ToString());
						pMapNodePosition.yRot = float.Parse(pNodePosition["yRot"].ToString());
						pMapNodePosition.zRot = float.Parse(pNodePosition["zRot"].ToString());

						pMapNodePosition.xNodePos = float.Parse(pNodePosition["xNodePos"].ToString());
						pMapNodePosition.yNodePos = float.Parse(pNodePosition["yNodePos"].ToString());
						pMapNodePosition.zNodePos = float.Parse(pNodePosition["zNodePos"].ToString());
					
						pNodesSetting.nodesPosition.Add(pMapNodePosition);
					}
				}

				finalResult.Add(pNodesSetting);
			}

			return finalResult;
		}
		
		public int GetNodeCount(string progression)
		{
			for(int i = 0; i < this.data.mapNodesSettings.Count; i++)
			{
				if(this.data.mapNodesSettings[i].name == progression)
				{
					return this.data.mapNodesSettings[i].nodesPosition.Count;
				}
			}
			
			return 0;
		}

		/// <summary>
		/// Sums the node counts of every chapter before this one. For C after B after A, where A
		/// has no predecessor, the result is count(B) + count(A). The loop stops after 50 steps, so
		/// a chain that loops back on itself still ends.
		/// </summary>
		public int GetNodeNumberToStart(string chapter)
		{
			int secTry = 0;
			int result = 0;
			string previous = this.GetPreviousChapter(chapter);
			
			while(previous != string.Empty && secTry < 50)
			{
				result += this.GetNodeCount(previous);
				previous = this.GetPreviousChapter(previous);
				
				secTry++;
			}
			
			return result;
		}
		
		/// <summary>
		/// An unknown chapter yields string.Empty, which ends the walk in GetNodeNumberToStart.
		/// </summary>
		public string GetPreviousChapter(string chapter)
		{
			int length = this.data.chapterSettings.Length;
			
			for(int i = 0; i < length; i++)
			{
				if(this.data.chapterSettings[i].name == chapter)
				{
					return this.data.chapterSettings[i].previousChapterCompleted;
				}
			}
			
			return string.Empty;
		}
		
		/// <summary>
		/// Falls back to white when no entry has that name.
		/// </summary>
		public Color GetColorBackground(string name)
		{
			for(int i = 0; i < this.data.backgroundColors.Count; i++)
			{
				if(name == this.data.backgroundColors[i].name)
				{
					BackgroundColors c = this.data.backgroundColors[i];
					return new Color(c.r, c.g, c.b, c.a);
				}
			}

			return Color.white;
		}
	}
}
