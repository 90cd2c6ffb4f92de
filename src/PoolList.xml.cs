using System;

/// <summary>A fixed-size circular queue of pooled items.</summary>
/// <remarks>This class allocates an internal array at construction time. Any attempt to add or remove items from it
/// after construction will not cause new memory to be allocated.</remarks>
public class PoolList<ItemType> where ItemType : class
{
    #region Fields
    
    private ItemType[] internalArray;
    private int maximumValidIndex;

    private int indexOfFirstValidItem;
    private int indexToPutNextItem;

    /// <summary>
    /// These are kept as fields rather than locals so the class never needs new storage per call.
    /// </summary>
    private int AddItem_firstValidItemIndexAtBeginningOfMethodCall;
    private int GetAndRemoveItem_indexToPutNextItemAtBeginningOfMethodCall;
    private ItemType GetAndRemoveItem_result;

    #endregion //Fields
    
    #region Construction

    /// <summary>Constructs an instance of this pool list with a given fixed maximum size.</summary>
    /// <param name="maximumSize">Specifies the maximum size of the list.
    /// AddItem() calls past this amount will be ignored.</param>
    public PoolList(int maximumSize)
    {
        // One slot always stays empty to tell full from empty, so the real capacity is maximumSize
        // - 1; a size of 2 holds one item.
        if (maximumSize < 2)
            maximumSize = 2;
        this.internalArray = new ItemType[maximumSize];
        this.maximumValidIndex = maximumSize - 1;

        this.indexOfFirstValidItem = 0;
        this.indexToPutNextItem = 0;
    }
    #endregion //Construction

    #region Methods
    /// <summary>Adds an item to this pool list if there's room, and ignores it otherwise.</summary>
    /// <param name="item">The game element to enqueue.</param>
    public void AddItem(ItemType item)
    {
        // When indexToPutNextItem sits one behind indexOfFirstValidItem, an add would make them
        // equal, which reads as empty, so the add is dropped.
        AddItem_firstValidItemIndexAtBeginningOfMethodCall = this.indexOfFirstValidItem;

        //Buffer is full if the indexToPutNextItem is one less than the indexOfFirstValidItem (thinking of the internal array as a circularly linked list, and not forgetting that arrays start at 0)...
        //... or if the indexOfFirstValidItem is 0 and the indexToPutNextItem is the maximum valid index.
        if (this.indexToPutNextItem == AddItem_firstValidItemIndexAtBeginningOfMethodCall - 1 ||
            (this.indexToPutNextItem == this.maximumValidIndex && AddItem_firstValidItemIndexAtBeginningOfMethodCall == 0)) //buffer full - don't add to buffer, because we don't want to continue succeeding if the buffer's full
            return;


        //indexToPutNextItem has to be valid here as assigned by the code above
        this.internalArray[this.indexToPutNextItem] = item;

        //prepare for the next item
        if (this.indexToPutNextItem == this.maximumValidIndex)
            this.indexToPutNextItem = 0;
        else
            this.indexToPutNextItem++;
    }

    /// <summary>Gets and removes the item that was passed to AddItem() least recently, and returns null if no objects in the queue. This will become another item in the Pool, and should have its internal values re-initialized before being used.</summary>
    /// <returns>The item that was passed to AddItem() least recently, or null if no objects in the queue. This will become another item in the Pool, and should have its internal values re-initialized before being used.</returns>
    public ItemType GetAndRemoveItem()
    {
        // Equal indexes mean empty; the full case never reaches equality because AddItem refuses
        // it.
        GetAndRemoveItem_indexToPutNextItemAtBeginningOfMethodCall = this.indexToPutNextItem;
        //Buffer is empty if the indexToPutNextItem equals the indexOfFirstValidItem
        if (GetAndRemoveItem_indexToPutNextItemAtBeginningOfMethodCall == this.indexOfFirstValidItem)
            return null;

        //We're not empty, so we can dequeue.
        GetAndRemoveItem_result = this.internalArray[this.indexOfFirstValidItem];

        //prepare for the next item
        if (this.indexOfFirstValidItem == this.maximumValidIndex)
            this.indexOfFirstValidItem = 0;
        else
            this.indexOfFirstValidItem++;

        return GetAndRemoveItem_result;

    }

    /// <summary>The number of items currently in the pool list.</summary>
    public int Debug_PoolItemCount
    {
        get
        {
            if (this.indexOfFirstValidItem == this.indexToPutNextItem)
                return 0;
            // Example: with size 5, first index 3 and next index 1 wrapped, the count is (5 - 3) +
            // 1 = 3.
            if (this.indexOfFirstValidItem < this.indexToPutNextItem)
                return this.indexToPutNextItem - this.indexOfFirstValidItem;
            
            //Else, it's wrapped around the circle
            return (this.maximumValidIndex + 1 - this.indexOfFirstValidItem) + this.indexToPutNextItem;
        }
    }
    #endregion //Methods
}
