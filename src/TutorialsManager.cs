/*
 * Registers tutorial items by item id and group id, queues them, and plays them one at a time from
 * Update once InitComponent has been called. AddTutorialItem and DropTutorialItem keep the lookup
 * tables, name and id sets and launch-delay timers in step. PlayTutorialItemId queues every item
 * sharing an id, skipping groups already saved as executed unless that group is current. Each
 * frame ManageTutorialItems waits while the current item plays or still has a timer entry, then
 * saves and destroys it before starting the next queued item. Static events report registration,
 * play, stop, group changes and the start and end of a run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.DroidBay;

public class TutorialsManager : MonoBehaviour 
{
	public static event Action<List<AbstractTutorialItem>> OnAddedTutorialItems;
	public static event Action<List<AbstractTutorialItem>> OnRemovedTutorialItems;
	
	public static event Action<AbstractTutorialItem> OnBeforePlayTutorialItem;
	public static event Action<AbstractTutorialItem> OnPlayTutorialItem;
	public static event Action<AbstractTutorialItem> OnStopTutorialItem;
	public static event Action<AbstractTutorialItem> OnPreStopedTutorialItem;
	public static event Action<string> OnGroupIdChanged;
	public static event Action OnStartRunningTutorials;
	public static event Action OnFinishRunningTutorials;
	
    public bool exectueOnceTutorialsItemsInLevels = false;
    List<AbstractTutorialItem> currentTutorialsItemsDebug = new List<AbstractTutorialItem>();
    /// <summary>
    /// Maps each item id to every registered item sharing it; several items can share one id and
    /// are queued together in list order.
    /// </summary>
    Dictionary<string, List<AbstractTutorialItem>> tutorialItemByItemIdDict = new Dictionary<string, List<AbstractTutorialItem>>();
    Dictionary<string, List<AbstractTutorialItem>> tutorialItemByGroupIdDict = new Dictionary<string, List<AbstractTutorialItem>>();
    /// <summary>
    /// Maps item id to its launcher delay in seconds; while an entry exists, ManageTutorialItems
    /// treats the item as still running.
    /// </summary>
    Dictionary<string, float> tutorialItemTimers = new Dictionary<string, float>();
    Queue<AbstractTutorialItem> pendingItemsQueue = new Queue<AbstractTutorialItem>();
    AbstractTutorialItem currentItem = null;
    private bool isInit = false;
    private HashSet<string> itemsIds = new HashSet<string>();
    private HashSet<string> itemGameObjectNames = new HashSet<string>();
    private TutorialsItemsGenerator tutorialItemsGenerator;
    /// <summary>
    /// Group of the item last started; its items are queued even when the group is already saved as
    /// executed.
    /// </summary>
    private string currentGroupId = null;
    private List<AbstractMapTutorialLauncher> currentMapLaunchers;
    /// <summary>
    /// Latch so OnStartRunningTutorials and OnFinishRunningTutorials fire once per uninterrupted
    /// run of queued items.
    /// </summary>
    private bool runningAnyTutorial = false;

    #region Add_Remove_Item
    public bool HasMapTutorialsToShow
    {
	    get
	    {
		    if (!Singleton<TutorialMapController>.IsInstanceValid) {return false;}
		    return Singleton<TutorialMapController>.Instance.HasMapLaunchersToThrow;
	    }
    }
    /// <summary>
    /// The generator may be absent, in which case ActivateGenerator and DeactivateGenerator do
    /// nothing; OnDestroy undoes the static subscription.
    /// </summary>
    private void Awake()
    {
    	tutorialItemsGenerator = GetComponent<TutorialsItemsGenerator>();
		DroidBayFSM.OnStartLoadingPlanet += HandleOnStartLoadingPlanet;
    }
    
	private void OnDestroy()
	{
		DroidBayFSM.OnStartLoadingPlanet -= HandleOnStartLoadingPlanet;
	}

	/// <summary>
	/// Until this is called, Update returns early, so queued items wait.
	/// </summary>
	public void InitComponent()
	{
		isInit = true;
	}
	
	private void Update()
	{
		if (!isInit) {return;}
		ManageTutorialItems();
	}
	
	/// <summary>
	/// Child items and items without an id are ignored. Example: adding a second item with id X
	/// appends it to X's list, and OnAddedTutorialItems receives that whole two-item list, not only
	/// the new item.
	/// </summary>
	public void AddTutorialItem(AbstractTutorialItem item) 
	{
		if (item == null || item.IsChild()){return;}

		string itemId = item.ItemId;
		if(string.IsNullOrEmpty(itemId)){return;}

		List<AbstractTutorialItem> itemsById;
		if(tutorialItemByItemIdDict.TryGetValue(itemId, out itemsById)){
			itemsById.Add(item);
		}else{
			itemsById = new List<AbstractTutorialItem>();
	        itemsById.Add(item);
	        tutorialItemByItemIdDict.Add(itemId, itemsById);
		}
        
        string itemGroupId = item.groupId;
        if(!string.IsNullOrEmpty(itemGroupId)){
			List<AbstractTutorialItem> itemsByGroup;
			if(tutorialItemByGroupIdDict.TryGetValue(itemGroupId, out itemsByGroup)){
				itemsByGroup.Add(item);
			}else{
				itemsByGroup = new List<AbstractTutorialItem>();
        		itemsByGroup.Add(item);
        		tutorialItemByGroupIdDict.Add(itemGroupId, itemsByGroup);
			}
		}
		
		if(!currentTutorialsItemsDebug.Contains(item)){
			currentTutorialsItemsDebug.Add(item);
		}
		itemGameObjectNames.Add(item.gameObject.name);
        itemsIds.Add(itemId);
        
        // Timers are keyed by id, so only the first positive launcher delay found for an id is
        // kept.
        AddTutorialTimers(itemsById);
        
        if(OnAddedTutorialItems != null){
	        OnAddedTutorialItems(itemsById);
        }
    }
    
	/// <summary>
	/// A playing item is stopped before its entries are removed.
	/// </summary>
	public void DropTutorialItem(AbstractTutorialItem item) 
	{
		if (item == null) {return;}
		
		string itemId = item.ItemId;
		if(string.IsNullOrEmpty(itemId)){return;}

		if(item.IsPlayingTutorial()){
			item.StopTutorial();
		}

		List<AbstractTutorialItem> itemsById;
		if(tutorialItemByItemIdDict.TryGetValue(itemId, out itemsById)){
			itemsById.Remove(item);
		}
		
		string itemGroupId = item.groupId;
		List<AbstractTutorialItem> itemsByGroup;
        if(!string.IsNullOrEmpty(itemGroupId) && tutorialItemByGroupIdDict.TryGetValue(itemGroupId, out itemsByGroup)){
        	itemsByGroup.Remove(item);
			// Emptying any group's list clears currentGroupId and fires OnGroupIdChanged with
			// null, even when the dropped item's group was not the current one.
			if (itemsByGroup.Count == 0) {
				SetCurrentGroupId(null);
			}
        }

		if(currentTutorialsItemsDebug.Contains(item)){
			currentTutorialsItemsDebug.Remove(item);
		}
		itemGameObjectNames.Remove(item.gameObject.name);
        itemsIds.Remove(itemId);
        
        RemoveTutorialTimers(itemsById);
        
		if(OnRemovedTutorialItems != null){
			// Unlike the add event, this one carries only the dropped item.
			OnRemovedTutorialItems(new List<AbstractTutorialItem> { item });
		}
    }
    #endregion
    
    #region Launch_Item_API
    /// <summary>
    /// Returns early if the id was saved as executed; otherwise every item registered under the id
    /// is queued for ManageTutorialItems.
    /// </summary>
    public void PlayTutorialItemId(string itemId)
    {
		if(string.IsNullOrEmpty(itemId)) {return;}
		if(HasBeenExecutedTutorialItem(itemId)){return;}
		
		List<AbstractTutorialItem> tutorialItemList = null;
    	if(!tutorialItemByItemIdDict.TryGetValue(itemId, out tutorialItemList) || tutorialItemList == null){return;}
    	
        EnqueueTutorialGroup_Sequential(tutorialItemList);
    }
    
    /// <summary>
    /// Stops only the playing items under this id and reports each; their entries remain, and a
    /// stopped current item is finished on a later Update once it no longer reports playing.
    /// </summary>
    public void StopTutorialItem(string itemId)
    {
		if(string.IsNullOrEmpty(itemId)) {return;}

		List<AbstractTutorialItem> tutorialItemList = null;
    	if(!tutorialItemByItemIdDict.TryGetValue(itemId, out tutorialItemList) || tutorialItemList == null){return;}
		for(int i = 0; i < tutorialItemList.Count; i++){
			AbstractTutorialItem tutorialItem = tutorialItemList[i];
			if(tutorialItem.IsPlayingTutorial()){
				tutorialItem.StopTutorial();
				if(OnPreStopedTutorialItem != null){
					OnPreStopedTutorialItem(tutorialItem);
				}
			}
		}
    }
    
    /// <summary>
    /// Stops and destroys every registered item, then empties all tables and the queue;
    /// currentGroupId is kept. With nothing queued or current, SendFinishRunningTutorials fires the
    /// finish event if a run was active.
    /// </summary>
    public void StopCurrentTutorials()
    {
		List<AbstractTutorialItem> itemList = null;
		foreach(string itemId in tutorialItemByItemIdDict.Keys){
			if(tutorialItemByItemIdDict.TryGetValue(itemId, out itemList)){
				for(int i = 0; i < itemList.Count; i++){
					AbstractTutorialItem tutorialItem = itemList[i];
					if(tutorialItem == null) {continue;}
					tutorialItem.StopTutorial();
					GameObject.DestroyImmediate(tutorialItem.gameObject);
				}
			}
		}
		
		tutorialItemByItemIdDict.Clear();
		tutorialItemByGroupIdDict.Clear();
		tutorialItemTimers.Clear();
	    pendingItemsQueue.Clear();
		itemGameObjectNames.Clear();
        itemsIds.Clear();
        currentItem = null;
        SendFinishRunningTutorials();
    }
    
    public bool HasRegisters()
    {
    	return tutorialItemByItemIdDict.Count > 0;
    }
    
    /// <summary>
    /// Matches by GameObject name first, then by the object's AbstractTutorialItem id, or by its
    /// name being a registered id.
    /// </summary>
    public bool HasItemGameObject(GameObject itemGameObject)
    {
    	if(itemGameObject == null) {return false;}
    	
    	string itemGOName = itemGameObject.name;
    	if(itemGameObjectNames.Contains(itemGOName)){
    		return true;
    	}
    	
    	AbstractTutorialItem tutorialItem = itemGameObject.GetComponent<AbstractTutorialItem>();
    	if(tutorialItem != null){
    		if(itemsIds.Contains(tutorialItem.ItemId) ||  itemsIds.Contains(itemGOName)){
    			return true;
    		}
    	}
    	return false;
    }

	public bool IsPlayingTutorial()
	{
		return pendingItemsQueue.Count > 0 || currentItem != null;
	}

	/// <summary>
	/// Reads the saved tutorial record through Singleton&lt;DordaTo&gt;; empty ids count as not
	/// executed.
	/// </summary>
	public bool HasBeenExecutedTutorialItem(string itemId){
		if(string.IsNullOrEmpty(itemId)) {
			return false;
		}
		return Singleton<DordaTo>.Instance.memoryCard.tutorials.IsExecutedTutorialItem(itemId);
	}

	public bool HasBeenExecutedTutorialGroup(string groupId){
		if(string.IsNullOrEmpty(groupId)) {
			return false;
		}
		return Singleton<DordaTo>.Instance.memoryCard.tutorials.IsExecutedTutorialGroup(groupId);
	}

	public void ActivateGenerator(){
		if(tutorialItemsGenerator != null){
			tutorialItemsGenerator.Activate();
		}
	}

	public void DeactivateGenerator(){
		if(tutorialItemsGenerator != null){
			tutorialItemsGenerator.Deactivate();
		}
	}

	public void ExecuteMapTutorials(){
		if(!Singleton<TutorialMapController>.IsInstanceValid){return;}
		Singleton<TutorialMapController>.Instance.ExecuteMapTutorials();
	}
    #endregion
    
    #region Play_Tutorials
	/// <summary>
	/// Items without a group are always queued. Example: if group G is saved as executed, its items
	/// are skipped unless currentGroupId is G, which lets a group keep playing after its first item
	/// already saved it.
	/// </summary>
	void EnqueueTutorialGroup_Sequential(List<AbstractTutorialItem> tutorialGroupItems)
	{
		for (int i = 0; i < tutorialGroupItems.Count; i++) {
			AbstractTutorialItem item = tutorialGroupItems [i];
			if (!string.IsNullOrEmpty (item.groupId) && 
				currentGroupId != item.groupId && 
			    HasBeenExecutedTutorialGroup (item.groupId)) {
				continue;
			}

			pendingItemsQueue.Enqueue (item);
		}
	}

    private void ManageTutorialItems()
    {
		if (currentItem != null) {
			//Esperar a que finalice el current item para poder ejecutar el siguiente
			if (currentItem.IsPlayingTutorial ()|| IsTutorialWithTimer(currentItem)) {
				return;
			}
		}

		// The finished item is saved again, destroyed, then reported, so OnStopTutorialItem
		// handlers get a reference Unity already treats as destroyed.
		if (currentItem != null) {
			if (!currentItem.isTesting) {
				SaveExecuted (currentItem);
			}
			GameObject.DestroyImmediate (currentItem.gameObject);
			if(OnStopTutorialItem != null){
				OnStopTutorialItem(currentItem);
			}
			currentItem = null;
			// Fires the finish event only if nothing else is queued, so back-to-back items form
			// one run.
			SendFinishRunningTutorials();
		}
		
		if (pendingItemsQueue.Count > 0) {
			currentItem = pendingItemsQueue.Dequeue ();

			if (currentItem == null) {
				return;
			}

			if(OnBeforePlayTutorialItem != null){
				OnBeforePlayTutorialItem(currentItem);
			}
			ExecuteTutorialItem (currentItem);
			if (currentItem.groupId != currentGroupId) {
				SetCurrentGroupId (currentItem.groupId);
			}
			// Saving at start marks the group executed at once; currentGroupId, set just above,
			// keeps the group's remaining items eligible for queuing.
			if (!currentItem.isTesting) {
				SaveExecuted (currentItem);
			}
			if(OnPlayTutorialItem != null){
				OnPlayTutorialItem(currentItem);
			}
			SendStartRunningTutorials();
		}
    }
    
    /// <summary>
    /// Example: with the latch false and an item just started, IsPlayingTutorial is true, so the
    /// event fires once; later starts return early until the finish path clears the latch.
    /// </summary>
    void SendStartRunningTutorials(){
	    if (runningAnyTutorial){return;}
	    runningAnyTutorial = IsPlayingTutorial();
	    if(runningAnyTutorial && OnStartRunningTutorials != null){
		    OnStartRunningTutorials();
	    }
    }
    
    void SendFinishRunningTutorials(){
	    if (!runningAnyTutorial){return;}
	    runningAnyTutorial = IsPlayingTutorial();
	    if(!runningAnyTutorial && OnFinishRunningTutorials != null){
		    OnFinishRunningTutorials();
	    }
    }

    #endregion

	#region Execution
	/// <summary>
	/// A positive timer defers PlayTutorial through a coroutine; GetTutorialTimer's -1 for no entry
	/// plays at once.
	/// </summary>
	private void ExecuteTutorialItem(AbstractTutorialItem tutorialITem){
		float tutorialTimer = GetTutorialTimer(tutorialITem);
		if(tutorialTimer > 0){
			StartCoroutine(ExecuteTutorialItemDelayed(tutorialITem, tutorialTimer));
		}else{
			PlayTutorialItem(tutorialITem);
		}
	}
	
	/// <summary>
	/// Removing the entry by id clears the delay for every item sharing that id and releases this
	/// item from the wait in ManageTutorialItems.
	/// </summary>
	private IEnumerator ExecuteTutorialItemDelayed(AbstractTutorialItem tutorialITem, float delay){
		yield return new WaitForSeconds(delay);
		PlayTutorialItem(tutorialITem);
		RemoveTutorialTimer(tutorialITem);
	}

	private void PlayTutorialItem(AbstractTutorialItem tutorialITem){
		if(tutorialITem == null){return;}
		tutorialITem.PlayTutorial();
	}
	#endregion
	
	#region Save 
	/// <summary>
	/// Default saving is skipped when exectueOnceTutorialsItemsInLevels is false and a
	/// Match3Manager singleton is valid; overridden saving happens only with executeOnlyOnce.
	/// Grouped items record their group, not their own id.
	/// </summary>
	private void SaveExecuted (AbstractTutorialItem tutorialItem)
	{
		if(!tutorialItem.overrideDefaultSaving){
			if(!exectueOnceTutorialsItemsInLevels && Singleton<Match3Manager>.IsInstanceValid) {return;}
		}else{
			if(!tutorialItem.executeOnlyOnce ) {return;}
		}

		string itemId = tutorialItem.ItemId;
		string groupId = tutorialItem.groupId;

		if (!string.IsNullOrEmpty (groupId)) {
			Singleton<DordaTo>.Instance.memoryCard.tutorials.SetExecutedTutorialGroup (groupId.ToString());
		}else if(!string.IsNullOrEmpty (itemId)){
			Singleton<DordaTo>.Instance.memoryCard.tutorials.SetExecutedTutorialItem (itemId);
		}
	}
	#endregion
    
    #region GroupId 

	void SetCurrentGroupId (string groupId)
	{
		currentGroupId = groupId;
		if(OnGroupIdChanged != null){
			OnGroupIdChanged(currentGroupId);
		}
	}
	#endregion

	#region Tutorial_Timers
	private void AddTutorialTimers(List<AbstractTutorialItem> tutorialItemList){
		if (tutorialItemList == null) {return;}
		for(int i = 0; i < tutorialItemList.Count; i++){
			AbstractTutorialItem tutorialItem = tutorialItemList[i];
			if (tutorialItem == null) {continue;}

			// GetComponentInChildren also checks the item's own GameObject; items without a
			// launcher get no timer.
			AbstractTutorialLauncher launcher = tutorialItem.GetComponentInChildren<AbstractTutorialLauncher>();
			if(launcher == null) {continue;}
			string itemId = tutorialItem.ItemId;
			float timeToLaunch = launcher.timeToLaunch;
			if(timeToLaunch > 0 && !tutorialItemTimers.ContainsKey(itemId)){
				tutorialItemTimers.Add(itemId, launcher.timeToLaunch);
			}
		}
	}
	
	private void RemoveTutorialTimers(List<AbstractTutorialItem> tutorialItemList){
		if (tutorialItemList == null) {return;}
		for(int i = 0; i < tutorialItemList.Count; i++){
			AbstractTutorialItem tutorialItem = tutorialItemList[i];
			if (tutorialItem == null) {continue;}
			string itemId = tutorialItem.ItemId;
			if(tutorialItemTimers.ContainsKey(itemId)){
				tutorialItemTimers.Remove(itemId);
			}
		}
	}
	
	private float GetTutorialTimer(AbstractTutorialItem tutorialItem){
		if(tutorialItem == null) {return -1;}
		string itemId = tutorialItem.ItemId;
		float result = -1;
		if(!tutorialItemTimers.TryGetValue(itemId, out result)){
			result = -1;
		}
		return result;
	}
	
	private bool IsTutorialWithTimer(AbstractTutorialItem tutorialItem){
		float itemTimer = GetTutorialTimer(tutorialItem);
		return itemTimer > 0;
	}
	
	private void RemoveTutorialTimer(AbstractTutorialItem tutorialItem){
		if(tutorialItem == null) {return;}
		string itemId = tutorialItem.ItemId;
		itemId = tutorialItem.ItemId;
		if(tutorialItemTimers.ContainsKey(itemId)){
			tutorialItemTimers.Remove(itemId);
		}
	}
	#endregion
	
	#region Listeners
	/// <summary>
	/// The string argument is ignored; each planet load start re-runs InitComponent on the
	/// TutorialMapController singleton.
	/// </summary>
	private void HandleOnStartLoadingPlanet (string obj)
	{
		Singleton<TutorialMapController>.Instance.InitComponent();
	}
	#endregion
}
