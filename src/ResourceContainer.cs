using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// An inventory of storageCapacity slots (ship hold, storage, trade post stock, quest goods). Each
/// slot holds one stack of one resource or is null when empty; slots keep their places, so a slot
/// index stays valid while other slots change.
/// </summary>
[Serializable]
public class ResourceContainer
{
    public List<StoredItem> currentItems;
    public int storageCapacity;

    [Serializable]
    public class StoredItem
    {
        public string key;
        public int amount;

        public StoredItem(string _key, int _amount)
        {
            key = _key;
            amount = _amount;
        }
    }

    /// <summary>
    /// Result of Add: how much did not fit, and the first slot that received goods (-1 if none).
    /// </summary>
    public class AddRecord
    {
        public int notAdded;
        public int firstIndex = -1;
    }

    public ResourceContainer(int _storageCapacity)
    {
        storageCapacity = _storageCapacity;
        currentItems = new List<StoredItem>();
        for (int i = 0; i < storageCapacity; i++)
        {
            currentItems.Add(null);
        }
    }

    /// <summary>
    /// Reads what Save wrote: the capacity, then per slot a presence flag and the key and amount.
    /// </summary>
    public ResourceContainer(BinaryReader reader, int saveVer) : this(reader.ReadInt32())
    {
        for (int i = 0; i < storageCapacity; i++)
        {
            if (reader.ReadBoolean())
            {
                currentItems[i] = new StoredItem(reader.ReadString(), reader.ReadInt32());
            }
        }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(storageCapacity);
        foreach (StoredItem item in currentItems)
        {
            writer.Write(item != null);
            if (item != null)
            {
                writer.Write(item.key);
                writer.Write(item.amount);
            }
        }
    }

    /// <summary>
    /// Tops up the key's existing stacks to maxStackSize first, then fills empty slots in order.
    /// </summary>
    public AddRecord Add(string key, int amount, int maxStackSize)
    {
        AddRecord record = new AddRecord();
        for (int i = 0; i < storageCapacity && amount > 0; i++)
        {
            StoredItem item = currentItems[i];
            if (item != null && item.key == key && item.amount < maxStackSize)
            {
                int added = Math.Min(amount, maxStackSize - item.amount);
                item.amount += added;
                amount -= added;
                if (record.firstIndex == -1)
                {
                    record.firstIndex = i;
                }
            }
        }
        for (int i = 0; i < storageCapacity && amount > 0 && maxStackSize > 0; i++)
        {
            if (currentItems[i] == null)
            {
                int added = Math.Min(amount, maxStackSize);
                currentItems[i] = new StoredItem(key, added);
                amount -= added;
                if (record.firstIndex == -1)
                {
                    record.firstIndex = i;
                }
            }
        }
        record.notAdded = amount;
        return record;
    }

    public bool CanAddItem(string key, int amount, int maxStackSize)
    {
        int room = 0;
        foreach (StoredItem item in currentItems)
        {
            if (item == null)
            {
                room += maxStackSize;
            }
            else if (item.key == key)
            {
                room += Math.Max(0, maxStackSize - item.amount);
            }
        }
        return room >= amount;
    }

    /// <summary>
    /// Takes up to amount from one slot and returns what was taken, or null for an empty slot or an
    /// index outside the container. An emptied slot becomes null.
    /// </summary>
    public StoredItem RemoveAt(int index, int amount)
    {
        StoredItem item = GetItemAt(index);
        if (item == null)
        {
            return null;
        }
        int taken = Math.Min(amount, item.amount);
        item.amount -= taken;
        if (item.amount <= 0)
        {
            currentItems[index] = null;
        }
        return new StoredItem(item.key, taken);
    }

    /// <summary>
    /// Takes up to amount of the key, last slots first, and returns how much was taken. With
    /// wholeAmountOnly nothing is taken unless the whole amount is there.
    /// </summary>
    public int RemoveItem(string key, int amount, bool wholeAmountOnly = false)
    {
        if (wholeAmountOnly && CountAmount(key) < amount)
        {
            return 0;
        }
        int removed = 0;
        for (int i = storageCapacity - 1; i >= 0 && removed < amount; i--)
        {
            StoredItem item = currentItems[i];
            if (item != null && item.key == key)
            {
                removed += RemoveAt(i, amount - removed).amount;
            }
        }
        return removed;
    }

    public StoredItem GetItemAt(int index)
    {
        return index >= 0 && index < currentItems.Count ? currentItems[index] : null;
    }

    public List<StoredItem> getRawItems()
    {
        return currentItems;
    }

    public int CountAmount(string key)
    {
        int amount = 0;
        foreach (StoredItem item in currentItems)
        {
            if (item != null && item.key == key)
            {
                amount += item.amount;
            }
        }
        return amount;
    }

    public bool hasItem(string key)
    {
        return CountAmount(key) > 0;
    }

    public int CountFreeSlots()
    {
        int free = 0;
        foreach (StoredItem item in currentItems)
        {
            if (item == null)
            {
                free++;
            }
        }
        return free;
    }

    public bool IsEmpty()
    {
        return CountFreeSlots() == storageCapacity;
    }

    /// <summary>
    /// Index of a random filled slot, or -1 when the container is empty.
    /// </summary>
    public int GetRandomItemIndex()
    {
        List<int> filled = new List<int>();
        for (int i = 0; i < storageCapacity; i++)
        {
            if (currentItems[i] != null)
            {
                filled.Add(i);
            }
        }
        return filled.Count == 0 ? -1 : filled[UnityEngine.Random.Range(0, filled.Count)];
    }

    public void Clear()
    {
        for (int i = 0; i < storageCapacity; i++)
        {
            currentItems[i] = null;
        }
    }

    /// <summary>
    /// Grows to newCapacity slots; never shrinks, so no goods are lost.
    /// </summary>
    public void Expand(int newCapacity)
    {
        while (currentItems.Count < newCapacity)
        {
            currentItems.Add(null);
        }
        storageCapacity = currentItems.Count;
    }

    /// <summary>
    /// Copies every slot into the same slot of target (as far as target has slots); the copies are
    /// new items, so changing one container leaves the other alone.
    /// </summary>
    public void CopyItemsTo(ResourceContainer target)
    {
        for (int i = 0; i < storageCapacity && i < target.storageCapacity; i++)
        {
            StoredItem item = currentItems[i];
            target.currentItems[i] = item == null ? null : new StoredItem(item.key, item.amount);
        }
    }

    /// <summary>
    /// Moves every stack into target; whatever does not fit stays here.
    /// </summary>
    public void MoveItems(ResourceContainer target)
    {
        for (int i = 0; i < storageCapacity; i++)
        {
            StoredItem item = currentItems[i];
            if (item != null)
            {
                item.amount = target.Add(item.key, item.amount, ResourceLoader.GetMaxStackSize(item.key)).notAdded;
                if (item.amount <= 0)
                {
                    currentItems[i] = null;
                }
            }
        }
    }

    /// <summary>
    /// Moves each stack that fits into target whole; stacks that do not fit stay here untouched.
    /// </summary>
    public void MoveItemsIfPossible(ResourceContainer target)
    {
        for (int i = 0; i < storageCapacity; i++)
        {
            StoredItem item = currentItems[i];
            if (item != null)
            {
                int maxStackSize = ResourceLoader.GetMaxStackSize(item.key);
                if (target.CanAddItem(item.key, item.amount, maxStackSize))
                {
                    target.Add(item.key, item.amount, maxStackSize);
                    currentItems[i] = null;
                }
            }
        }
    }

    /// <summary>
    /// True when every item of source would fit here at once.
    /// </summary>
    public bool CanMoveAllItemsFrom(ResourceContainer source)
    {
        ResourceContainer trial = new ResourceContainer(storageCapacity);
        CopyItemsTo(trial);
        foreach (StoredItem item in source.currentItems)
        {
            if (item != null && trial.Add(item.key, item.amount, ResourceLoader.GetMaxStackSize(item.key)).notAdded > 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Merges stacks of the same key (up to the key's stack size) and moves all stacks to the
    /// front, keeping their order.
    /// </summary>
    public void AutoArrange()
    {
        for (int i = 0; i < storageCapacity; i++)
        {
            StoredItem item = currentItems[i];
            if (item == null)
            {
                continue;
            }
            int maxStackSize = ResourceLoader.GetMaxStackSize(item.key);
            for (int j = i + 1; j < storageCapacity && item.amount < maxStackSize; j++)
            {
                StoredItem other = currentItems[j];
                if (other != null && other.key == item.key)
                {
                    int moved = Math.Min(other.amount, maxStackSize - item.amount);
                    item.amount += moved;
                    other.amount -= moved;
                    if (other.amount <= 0)
                    {
                        currentItems[j] = null;
                    }
                }
            }
        }
        currentItems.RemoveAll(item => item == null);
        while (currentItems.Count < storageCapacity)
        {
            currentItems.Add(null);
        }
    }

    /// <summary>
    /// True when both hold the same amount of every key, wherever the stacks sit.
    /// </summary>
    public static bool AreEqual(ResourceContainer a, ResourceContainer b)
    {
        foreach (StoredItem item in a.currentItems.Concat(b.currentItems))
        {
            if (item != null && a.CountAmount(item.key) != b.CountAmount(item.key))
            {
                return false;
            }
        }
        return true;
    }
}
