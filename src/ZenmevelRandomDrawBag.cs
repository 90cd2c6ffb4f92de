using System;
using System.Collections.Generic;

/// <summary>
/// Weighted bag: each distinct item is stored once with a count, and totalCount is kept equal to
/// the sum of all counts so draws can be weighted by it.
/// </summary>
public class ZenmevelRandomDrawBag<T> {
  private readonly List<RefPair<T,int>> internalList = new List<RefPair<T,int>>();
	private int totalCount = 0;

	private ZenmevelRandomDrawBag(){

	}
	public static ZenmevelRandomDrawBag<T> Create(){
	  ZenmevelRandomDrawBag<T> toReturn = new ZenmevelRandomDrawBag<T>();
    return toReturn;
  }

	public void AddItem(T Item, int Count){
		// Zero or negative counts are ignored, so every stored count starts positive.
		if (Count <= 0) return; //do nothing with negatives
		int index = this.GetIndexOfItem(Item);
		// Duplicates are merged into the existing pair, so adding "A" with 2 and then with 3
		// leaves one entry of 5.
		if (index >= 0)
			this.internalList[index].RightItem += Count;
		else
      this.internalList.Add(RefPair<T, int>.Create(Item, Count));
		totalCount += Count;
	}

	public int InternalListSize {
		get {
			return internalList.Count;
		}
	}
	public T GetInternalListItemAtIndex(int Index) {
		return this.internalList[Index].LeftItem;
	}

	public RefPair<T,int> GetInternalListItemPairAtIndex(int Index) {
		return this.internalList[Index];
	}

	public void AddItems(int Count, params T[] Items){
		for(int i=0;i<Items.Length;i++)
			this.AddItem(Items[i], Count);
	}

  public void CopyFrom(ZenmevelRandomDrawBag<T> OtherBag) {
    // Fresh pairs are created so later draws from this bag do not change the counts held by the
    // other bag.
    this.Clear();
    //can't do an addrange because the list uses a refpair
    for (int i = 0; i < OtherBag.internalList.Count; i++)
      this.internalList.Add(RefPair<T,int>.Create(OtherBag.internalList[i].LeftItem, OtherBag.internalList[i].RightItem));
    this.totalCount = OtherBag.totalCount;
  }

	public T PickRandomItemAndReplace(MersenneTwister RandomToUse){
		if (this.internalList.Count == 0) 
      return default(T); //returns the CLR default for the type being used

		// The draw runs from 1 to totalCount inclusive. With counts 2 and 3, draws 1 to 2 give the
		// first item and 3 to 5 give the second.
		int randomNum = RandomToUse.NextWithInclusiveUpperBound(1, this.totalCount);
    RefPair<T,int> refPair;
    for (int i = 0; i < this.internalList.Count; i++) {
      refPair = this.internalList[i];
      randomNum -= refPair.RightItem;
			// The first item whose running count reaches the draw wins, so a draw of 1 always
			// lands on the first entry.
			if (randomNum <= 0)
        return refPair.LeftItem;
		}
	  
		ZenmevelDebugging.ZenmevelDebugLog("ZenmevelRandomDrawBag.PickRandomItemAndReplace did not pick an item, returning default value", Verbosity.Silent);
    return default(T); //returns the CLR default for the type being used
	}

	/// <summary>
	/// Same weighted draw as PickRandomItemAndReplace, but one unit of the picked item is taken out
	/// of the bag.
	/// </summary>
	public T PickRandomItemAndDoNotReplace(MersenneTwister RandomToUse){
		if (this.internalList.Count == 0) 
      return default(T); //returns the CLR default for the type being used

		int randomNum = RandomToUse.NextWithInclusiveUpperBound(1, this.totalCount);
    T toReturn;
    RefPair<T,int> refPair;
    for (int i = 0; i < this.internalList.Count; i++) {
      refPair = this.internalList[i];
      randomNum -= refPair.RightItem;
			if (randomNum <= 0){
				toReturn = refPair.LeftItem;

        //remove from pool
        refPair.RightItem -= 1;
        this.totalCount -= 1;
        // An item whose count reaches zero is dropped, so stored counts stay positive.
        if (refPair.RightItem <= 0)
          this.internalList.RemoveAt(i);
				
				//END by returning it
				return toReturn;
			}
		}
	  
  	ZenmevelDebugging.ZenmevelDebugLog("ZenmevelRandomDrawBag.PickRandomItemAndDoNotReplace did not pick an item, returning default value", Verbosity.Silent);
		return default(T); //returns the CLR default for the type being used
	}

	public void Clear(){
		this.internalList.Clear();
		this.totalCount = 0;
	}

	public bool GetHasItems(){
		return this.totalCount > 0;
	}

	public int GetIndexOfItem(T Item){
		for (int i = 0; i < this.internalList.Count; i++){
		  // Equals is called on the stored item, so a stored null would throw here.
		  if (this.internalList[i].LeftItem.Equals(Item))
        return i;
    }
		return -1; //not found!
	}

	public T GetItemByIndex(int Index){
    if (Index < 0 || Index >= this.internalList.Count) 
      return default(T); //returns the CLR default for the type being used
    return this.internalList[Index].LeftItem;
	}

	public bool GetHasItem(T Item){
		for (int i = 0; i < this.internalList.Count; i++){
		  if (this.internalList[i].LeftItem.Equals(Item))
        return true;
    }
		return false;
	}

	public int GetTotalCountOfItemInListHasItem(T Item){
		int toReturn = 0;
    RefPair<T,int> refPair;
		for (int i = 0; i < this.internalList.Count; i++){
      refPair = this.internalList[i];
		  if (refPair.LeftItem.Equals(Item))
        toReturn += refPair.RightItem;
    }
		return toReturn; //not found! zero
	}

	/// <summary>
	/// Removes every entry equal to Item and subtracts its whole count from totalCount.
	/// </summary>
	public void RemoveAnyItemsMatching(T Item){
		int subListCount;
		for (int i = 0; i < this.internalList.Count; i++){
		  if (!this.internalList[i].LeftItem.Equals(Item)) 
        continue;
      subListCount = this.internalList[i].RightItem;
      this.totalCount -= subListCount;
      this.internalList.RemoveAt(i);
      // Step back so the element that shifted into slot i after RemoveAt is still checked.
      i--;
    }
	}

}
