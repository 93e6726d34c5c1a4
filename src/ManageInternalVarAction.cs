using System.Collections.Generic;
using ObnoNex.Utils;

/// <summary>
/// Adds a fixed step to a float each time the action is entered and finishes on every entry; only
/// when the running value equals the target does it set keySettedOnFinish.
/// </summary>
public class ManageInternalVarAction : AbstractAction {

	#region Getters
	protected ManageInternalVarActionData Data {
		get{
			return (ManageInternalVarActionData) data;
		}
	}
	#endregion

	//Variables
	#region Override
	public ManageInternalVarActionData editorData;

	#endregion

	private float value;

	public override void InitData () {
		data = new ManageInternalVarActionData (editorData);

		// The running value starts from initialVal only here, so it accumulates across repeated
		// entries of the same action.
		value = Data.initialVal;
	}

	public override void OnEnter () {
		base.OnEnter();
		ManageVal();
		// ManageVal has already finished the action when the value reached finalVal.
		if(value != Data.finalVal && OnFinishAction!=null){
			OnFinishAction();
		}
	}

	void ManageVal(){
		value = value + Data.operation;
		// Exact float equality: with initialVal 0, operation 0.5 and finalVal 2 the match happens
		// on the fourth entry, but steps that are not exactly representable may never match.
		if(value == Data.finalVal){
			RaiseOnFinishAction();
		}
	}

	public override Dictionary<string, object> Serialize () {
		return new Dictionary<string, object> () {
			{GetType ().Name, data.Serialize ()}
		};
	}

	public override void Deserialize (object jsonData) {
		editorData = new ManageInternalVarActionData ();
		editorData.Deserialize (jsonData);

	}

	//Nested Classes
	#region NestedClasses
	[System.Serializable]
	public class ManageInternalVarActionData : AbstractActionData{
		public float initialVal;
		public float operation;
		public float finalVal;

		public ManageInternalVarActionData () : base () {
		}

		public ManageInternalVarActionData (ManageInternalVarActionData other) : base(other){
			initialVal = other.initialVal;
			operation = other.operation;
			finalVal = other.finalVal;
		}

		public override Dictionary<string, object> Serialize() {
			Dictionary<string, object> data = base.Serialize ();
			data.Add ("initialVal", initialVal);
			data.Add ("operation", operation);
			data.Add ("finalVal", finalVal);


			return data;
		}

		public override void Deserialize (object actionSerializer) {
			base.Deserialize (actionSerializer);

			Dictionary<string, object> data = (Dictionary<string, object>) actionSerializer;

			initialVal = data.TryGetValue<float> ("initialVal", 0f);
			operation = data.TryGetValue<float> ("operation", 0f);
			finalVal = data.TryGetValue<float> ("finalVal", 0f);

		}
	}
	#endregion
}
