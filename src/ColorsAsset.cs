/*
 * Serializable colour data for Unity. Each ColorType names a colour and keeps parallel lists of
 * gradient names and gradients, plus a sprite. ColorsAsset is a ScriptableObject whose list of
 * ColorTypes is looked up by name or by index. ColorsAttribute loads the asset from Resources when
 * it is constructed.
 */
using System.Collections.Generic;
using UnityEngine;



[System.Serializable]
public class ColorType
{
	[SerializeField]
	public string name;
	/// <summary>
	/// gradientsName[i] names gradients[i], and Add appends to both lists so they stay aligned.
	/// </summary>
	[SerializeField]
	public List<string> gradientsName;
	[SerializeField]
	public List<Gradient> gradients;
    public Sprite sprite;

    public ColorType ()
	{
		name = string.Empty;
		gradients = new List<Gradient> ();
		gradientsName = new List<string> ();
        this.sprite = null;
    }

	public ColorType (string _name)
	{
		name = _name;
		gradients = new List<Gradient> ();
		gradientsName = new List<string> ();
        this.sprite = null;
    }

	public Color GetColor (int index)
	{
		// A colour is the gradient's value at its start, time 0.
		return gradients [index].Evaluate (0f);
	}

    public Sprite GetSprite()
    {
        return this.sprite;
    }

    public Color GetColor (string name)
	{
		for (int i = 0; i < gradientsName.Count; i ++) {
			if (name == gradientsName [i]) {
				return GetColor (i);
			}
		}

		// An unknown name gives black, while an out-of-range index throws.
		return Color.black;
	}

	public Gradient GetGradient (int index)
	{
		return gradients [index];
	}

	public Gradient GetGradient (string name)
	{
		for (int i = 0; i < gradientsName.Count; i ++) {
			if (name == gradientsName [i]) {
				return GetGradient (i);
			}
		}

		return null;
	}

	public void Add (string name, Gradient gradient)
	{
		gradientsName.Add (name);
		gradients.Add (gradient);
	}
}

[System.Serializable]
public class ColorsAsset : ScriptableObject
{
	[SerializeField]
	public int limitBasicColors;
	[SerializeField]
	public List<ColorType> colors;

	public const int NONE = 0;

	public ColorsAsset()
	{
		colors = new List<ColorType>();
	}

	void OnEnable()
	{
		// Replaces a null list so the lookups can iterate it.
		if (colors == null)
		{
			colors = new List<ColorType>();
		}
	}

	public ColorType GetColorType (string name)
	{
		for (int i = 0; i < colors.Count; i ++) {
			if (colors [i].name == name) {
				return colors [i];
			}
		}

		return null;
	}

    public ColorType GetColorType(int index)
    {
        return colors[index];
    }

    public Gradient GetScoreText (int index)
	{
		// A colour's score text gradient is its first gradient.
		return colors [index].gradients [0];
	}

	public Gradient GetScoreText (string name)
	{
		for (int i = 0; i < colors.Count; i ++) {
			if (colors [i].name == name) {
				return GetScoreText (i);
			}
		}

		return null;
	}

	public string GetName (int index)
	{
		// An index at or past the end returns an empty string.
		if (index < colors.Count) {
			return colors [index].name;
		}

		return string.Empty;
	}

	public string[] GetNames ()
	{

		string[] _names = new string[colors.Count];

		for (int i = 0; i < colors.Count; i++) {
			_names [i] = colors[i].name;
		}
		return _names;
	}
}


public class ColorsAttribute : PropertyAttribute
{
    public ColorsAsset colorsAsset;

    public ColorsAttribute()
    {
        // The as cast gives null when the loaded object is missing or is not a ColorsAsset.
        colorsAsset = Resources.Load("Colors Asset/Colors") as ColorsAsset;
    }
}
