/*
 * Holds named, loosely typed editor properties. PropertiesInfo finds one by name, and PropertyInfo
 * keeps the deserialized value in RawValue, which its typed accessors coerce on read. Each getter
 * turns a null or string RawValue into its target type and writes the result back, so later reads
 * skip the conversion. TileData packs a tile name, colour index and editing flag into one
 * semicolon-separated string.
 */
using System.Collections.Generic;
using JsonFx.Json;

namespace LevelLayoutEditor.Data
{
	[System.Serializable]
	public sealed class PropertiesInfo
	{
		public List<PropertyInfo> Properties;

		/// <summary>
		/// Linear search that returns the first property whose Name equals _name exactly, or null
		/// if none matches. Properties must be non-null.
		/// </summary>
		public PropertyInfo GetByName(string _name) {
			foreach (PropertyInfo property in Properties) {
				if (_name == property.Name) {
					return property;
				}
			}
			return null;
		}
	}

	[System.Serializable]
	public class PropertyInfo
	{
		/// <summary>
		/// NONE is -1 and the others count up from 0 in declaration order, so BOOL is 0 and
		/// MAGNETPRIORITY is 7.
		/// </summary>
		public enum PropertyType : int
		{
			NONE = -1,
			BOOL,
			STRING,
			INTEGER,
			FLOAT,
			GRAVITY,
			TILE,
			BATTLEOWNEDBY,
			MAGNETPRIORITY
		};

		public const string COLOR_TOKEN    = "tileColor";
		public const string GRAVITY_TOKEN  = "gravityDirection";
		public const string ISMAGNETPRIORITY = "IsMagnetPriority";
		public const string LAYER_TOKEN    = "NumLayers";
		public const string VARIANT_TOKEN  = "variant";
		public const string SPAWN_DATA_TOKEN  = "spawnData";

		public string Name = string.Empty;
		public string Group = string.Empty;
		public PropertyType ValueType = PropertyType.NONE;

		/// <summary>
		/// Holds whatever the JSON reader produced or a setter stored; the typed accessors below
		/// reinterpret it and may replace it.
		/// </summary>
		public object RawValue = null;

		[JsonIgnore]
		public bool BoolValue {
			// A null value becomes false and is stored; any other non-bool value fails the cast.
			get { if (this.RawValue == null) this.RawValue = false; return (bool)this.RawValue; }
			set { this.RawValue = value; }
		}
		[JsonIgnore]
		public string StringValue {
			get { return this.RawValue as string; }
			set { this.RawValue = value; }
		}
		[JsonIgnore]
		public int IntValue {
			get { 
				// "12" is stored back as the int 12, and an unparsable string such as "abc"
				// becomes 0. Any other type must already be a boxed int for the final unboxing
				// cast to succeed.
				if (this.RawValue == null) {
					this.RawValue = 0;
				} else if (this.RawValue.GetType() == typeof(string)) {
					int intValue;
					if (int.TryParse(this.RawValue as string, out intValue)) {
						this.RawValue = intValue;
					} else {
						this.RawValue = 0;
					}
				}
				return (int)this.RawValue;
			}
			set { this.RawValue = value; }
		}
		[JsonIgnore]
		public float FloatValue {
			get {
				if (this.RawValue == null) {
					this.RawValue = 0.0f; 
				} else if (this.RawValue.GetType() == typeof(string)) {
					float floatValue;
					if (float.TryParse(this.RawValue as string, out floatValue)) {
						this.RawValue = floatValue;
					} else {
						this.RawValue = 0.0f;
					}
				} else if (this.RawValue.GetType() == typeof(double)) {
					float floatValue;
					if (float.TryParse(this.RawValue.ToString(), out floatValue)) {
						this.RawValue = floatValue;
					} else {
						this.RawValue = 0.0f;
					}
				} else if (this.RawValue is int || this.RawValue is long) {
					this.RawValue = System.Convert.ToSingle(this.RawValue);
				}
				return (float)this.RawValue;
			}
			set { this.RawValue = value; }
		}
		[JsonIgnore]
		public Match3BoardPiece.TileGravityDirection GravityValue {
			get {
				if (this.RawValue == null) {
					this.RawValue = Match3BoardPiece.TileGravityDirection.Bottom;
				} else if (this.RawValue.GetType() == typeof(string)) {
					// Enum.Parse needs an exact, case-sensitive member name and throws
					// ArgumentException for unknown text. The other enum accessors below follow
					// the same pattern with their own defaults.
					this.RawValue = (Match3BoardPiece.TileGravityDirection) System.Enum.Parse(typeof(Match3BoardPiece.TileGravityDirection), this.RawValue as string);
				}
				return (Match3BoardPiece.TileGravityDirection)this.RawValue;
			}
			set { this.RawValue = value; }
		}

		[JsonIgnore]
		public ColorSelectionMethod ColorSelectionMethodValue
		{
			get
			{
				if (this.RawValue == null)
				{
					this.RawValue = ColorSelectionMethod.ColorBased;
				}
				else if (this.RawValue.GetType() == typeof (string))
				{
					this.RawValue = (ColorSelectionMethod) System.Enum.Parse(typeof (ColorSelectionMethod), this.RawValue as string);
				}
				return (ColorSelectionMethod) this.RawValue;
			}
			set { this.RawValue = value; }
		}

		[JsonIgnore]
		public GenericColorType GenericColorTypeValue {
			get {
				if (this.RawValue == null) {
					this.RawValue = GenericColorType.GenericColor1;
				} else if (this.RawValue.GetType() == typeof(string)) {
					this.RawValue = (GenericColorType) System.Enum.Parse(typeof(GenericColorType), this.RawValue as string);
				}
				return (GenericColorType)this.RawValue;
			}
			set { this.RawValue = value; }
		}

		[JsonIgnore]
		public BattleBoardPiece.PieceOwnedBy OwnedByValue {
			get {
				if (this.RawValue == null) {
					this.RawValue = BattleBoardPiece.PieceOwnedBy.none;
				} else if (this.RawValue.GetType() == typeof(string)) {
					this.RawValue = (BattleBoardPiece.PieceOwnedBy) System.Enum.Parse(typeof(BattleBoardPiece.PieceOwnedBy), this.RawValue as string);
				}
				return (BattleBoardPiece.PieceOwnedBy)this.RawValue;
			}
			set { this.RawValue = value; }
		}

		public class TileData
		{
			public TileData(string _name, int _color)
			{
				this.Name = _name;
				this.Color = _color;
				this.Editing = false;
			}
			
			/// <summary>
			/// Expects "Name;Color" with an optional ";Editing". "Tile;3;1" gives Color 3 and
			/// Editing true, and "Tile;x" gives Color -1 and Editing false. A non-empty string with
			/// no ';' has no data[1], so indexing it throws IndexOutOfRangeException.
			/// </summary>
			public TileData(string _rawValue)
			{
				if (string.IsNullOrEmpty(_rawValue))
				{
					this.Name = string.Empty;
					this.Color = -1;
					this.Editing = false;
					return;
				}
				
				var data = _rawValue.Split(';');
				this.Name = data[0];
				
				int intValue;
				
				if (int.TryParse(data[1], out intValue))
				{
					this.Color = intValue;
				}
				else
				{
					this.Color = -1;
				}
				
				if (data.Length >= 3)
				{
					if (int.TryParse(data[2], out intValue))
					{
						this.Editing = intValue == 1;
					}
					else
					{
						this.Editing = false;
					}
				}
				else
				{
					this.Editing = false;
				}
			}
			
			public readonly string Name;
			public readonly int Color;
			
			public bool Editing;
			
			/// <summary>
			/// Ignores Editing, so two tiles that differ only in that flag compare equal;
			/// GetHashCode also uses only Name and Color.
			/// </summary>
			public override bool Equals(object obj)
			{
				TileData castData = obj as TileData;
				
				if (castData == null)
				{
					return false;
				}
				
				return castData.Name == this.Name && castData.Color == this.Color;
			}
			
			public override int GetHashCode()
			{
				return (this.Name.GetHashCode() ^ this.Color.GetHashCode());
			}
			
			/// <summary>
			/// Produces the format the parsing constructor reads, writing Editing as 1 or 0 so the
			/// value round-trips.
			/// </summary>
			public override string ToString()
			{
				return string.Format("{0};{1};{2}", this.Name, this.Color, this.Editing ? 1 : 0);
			}
		}

		[JsonIgnore]
		public TileData TileValue {
			get
			{
				// Builds a new TileData on every read, so changing Editing on the returned object
				// has no effect until it is assigned back.
				return new TileData(this.RawValue as string);
			}
			set
			{
				// Null is stored as an empty string, which reads back with an empty Name and Color
				// -1.
				this.RawValue = value == null ? string.Empty : value.ToString();
			}
		}
	}
}
