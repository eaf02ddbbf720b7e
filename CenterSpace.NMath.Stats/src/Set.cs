/*
 * Keeps a set or multiset of keys in a dictionary that maps each distinct key to an Integer count.
 * The SetType picks either a SortedList, which keeps keys in order and allows access by position,
 * or a Hashtable, and also decides whether repeats raise the count or are ignored. Add, AddRange
 * and Remove maintain the counts; Count gives the number of distinct keys and TotalCount the sum
 * of their counts. The enumerator turns each entry into a SetEntry holding its count and its share
 * of the total. The static operators require both operands to share one SetType, and for multisets
 * they combine counts rather than keys.
 */
using System;
using System.Collections;

namespace CenterSpace.NMath.Stats
{
  [Serializable]
  internal class Set : System.ICloneable
  {
    /// <summary>
    /// Maps each distinct key to its Integer count; in a plain set the counts stay 1 because Add
    /// ignores repeats.
    /// </summary>
    private IDictionary id; // internal dictionary
    private bool isSorted;
    private SetType setType;
    private bool isMultiple;

    /// <summary>
    /// Wraps the dictionary enumerator; the total and length are captured when it is created, so
    /// they describe the set at that moment.
    /// </summary>
    private class SetEnum : ISetEnumerator
    {
      private double totalCount;
      private int length;
      private IDictionaryEnumerator en;

      internal SetEnum(IDictionaryEnumerator en, int totalCount, int length)
      {
        this.en = en;
        this.totalCount = totalCount;
        this.length = length;
      }

      #region IEnumerator Members

      public void Reset()
      {
        en.Reset();
      }

      public bool MoveNext()
      {
        return en.MoveNext();
      }

      public object Current
      {
        get
        {
          DictionaryEntry entry = (DictionaryEntry)(en.Current);
          int count = ((Integer)entry.Value).IntValue;
          // Frequency is the count divided by the total of all counts, done in double because
          // totalCount is a double field; counts 2 and 3 give 0.4 and 0.6.
          return new SetEntry(entry.Key, count, count / totalCount);
        }
      }

      #endregion

      #region ISetEnumerator Members

      public int Length
      {
        get
        {
          return length;
        }
      }

      public SetEntry SetEntry
      {
        get
        {
          return (SetEntry)(Current);
        }
      }

      #endregion
    }

    private Set()
    { }

    internal Set(SetType setType)
    {
      this.setType = setType;
      // Sorted types get a SortedList so keys stay ordered and can be reached by position; multi
      // types let Add raise the count of an existing key.
      this.isSorted = setType == SetType.SortedMultiSet || setType == SetType.SortedSet;
      this.isMultiple = setType == SetType.SortedMultiSet || setType == SetType.HashMultiSet;
      if (isSorted)
        id = new SortedList();
      else
        id = new Hashtable();

    }

    internal Set(ICollection c, SetType setType)
      : this(setType)
    {
      AddRange(c);
    }

    /// <summary>
    /// Returns the key at a position in sorted key order; hashed sets throw here.
    /// </summary>
    internal object this[int index]
    {
      get
      {
        if (!isSorted)
          throw new InvalidOperationException("Indexer unavailable for Hashed set.");
        SortedList sl = id as SortedList;
        return sl.GetKey(index);
      }
    }

    public object Clone()
    {
      Set retSet = new Set(setType);
      // Each count object is cloned so the copy's counts can change without touching this set,
      // while the keys themselves are shared; the cast requires every value to be ICloneable.
      IDictionaryEnumerator en = id.GetEnumerator();
      while (en.MoveNext())
        retSet.id.Add(en.Key, ((ICloneable)(en.Value)).Clone());
      return retSet;
    }

    /// <summary>
    /// Counts come in dictionary enumeration order, which is key order for sorted sets and
    /// unspecified for hashed ones.
    /// </summary>
    internal int[] Counts
    {
      get
      {
        int[] ret = new int[Count];
        IDictionaryEnumerator en = id.GetEnumerator();
        int i = 0;
        while (en.MoveNext())
          ret[i++] = ((Integer)(en.Value)).IntValue;
        return ret;
      }
    }

    internal double[] Frequencies
    {
      get
      {
        double[] ret = new double[Count];
        IDictionaryEnumerator en = id.GetEnumerator();
        int i = 0;
        while (en.MoveNext())
          ret[i++] = ((Integer)(en.Value)).IntValue;
        // The counts, copied as doubles in enumeration order, go to DoubleArray.ToFrequency before
        // the same array is returned.
        DoubleArray.ToFrequency(ret);
        return ret;
      }
    }

    /// <summary>
    /// Keeps the entries whose positions in enumeration order appear in iArray. The indices go into
    /// a sorted set, so duplicates collapse and they are matched smallest first. For keys a,b,c,d
    /// and iArray {3,1,1}, the index set is {1,3} and the result holds b and d. The count objects
    /// are shared with this set, not cloned.
    /// </summary>
    internal Set Subset(int[] iArray)
    {
      Set inputSet = new Set(iArray, SetType.SortedSet);
      Set retSet = new Set(setType);
      IDictionaryEnumerator en = id.GetEnumerator();
      int i = 0;
      // The walk stops early once every requested index has been matched.
      while (en.MoveNext() && inputSet.Count > 0)
      {
        if (i == (int)inputSet[0])
        {
          retSet.id.Add(en.Key, en.Value);
          ((SortedList)(inputSet.id)).RemoveAt(0);
        }
        ++i;
      }
      return retSet;
    }

    /// <summary>
    /// Returns 0 for an absent key, since the dictionary indexer yields null in that case.
    /// </summary>
    internal int CountKey(object key)
    {
      object count = id[key];
      if (count == null)
        return 0;
      return ((Integer)(count)).IntValue;
    }

    internal ICollection Keys
    {
      get
      {
        return id.Keys;
      }
    }

    internal SortedList ToSortedList()
    {
      if (!isSorted)
        throw new InvalidOperationException("Invalid accessing SortedList when the set is not stored as sorted.");
      // Returns a shallow copy, so the Integer count objects are shared with this set.
      return ((SortedList)id).Clone() as SortedList;
    }

    internal Hashtable ToHashtable()
    {
      if (isSorted)
        throw new InvalidOperationException("Invalid accessing Hashtable when the set is not stored as hashed.");
      return ((Hashtable)id).Clone() as Hashtable;
    }

    /// <summary>
    /// Returns 1 when a count was raised or a key was added, and 0 when a plain set already holds
    /// the key, so AddRange totals the additions that took effect.
    /// </summary>
    internal int Add(object obj)
    {
      if (isMultiple)
      {
        object count = id[obj];
        if (count == null)
          id.Add(obj, new Integer(1));
        else
          ((Integer)(count)).Increment();
        return 1;
      }
      else
      {
        object count = id[obj];
        if (count == null)
        {
          id.Add(obj, new Integer(1));
          return 1;
        }
        else
          return 0;
      }
    }

    internal int AddRange(ICollection c)
    {
      int retValue = 0;
      IEnumerator en = c.GetEnumerator();
      while (en.MoveNext())
        retValue += Add(en.Current);
      return retValue;
    }

    /// <summary>
    /// Multisets take over the other set's counts; a plain set adds each key once, so counts from a
    /// multiset source collapse to 1.
    /// </summary>
    internal void AddRange(Set aSet)
    {
      IDictionaryEnumerator en = aSet.id.GetEnumerator();
      if (isMultiple)
      {
        while (en.MoveNext())
          Add(en.Key, ((Integer)(en.Value)).IntValue);
      }
      else
      {
        while (en.MoveNext())
          Add(en.Key);
      }
    }

    /// <summary>
    /// Adds times to the key's count; a zero or negative value of times does nothing, and plain
    /// sets throw.
    /// </summary>
    internal void Add(object obj, int times)
    {
      if (times <= 0)
        return;
      if (!isMultiple)
        throw new InvalidOperationException("Try to add object many times in non-multiple set.");
      object count = id[obj];
      if (count == null)
        id.Add(obj, new Integer(times));
      else
        ((Integer)(count)).Increment(times);
    }

    /// <summary>
    /// The enumerator captures TotalCount and Count now; adding or removing entries afterward
    /// invalidates the underlying dictionary enumerator.
    /// </summary>
    internal ISetEnumerator GetEnumerator()
    {
      return new SetEnum(id.GetEnumerator(), TotalCount, Count);
    }

    internal IDictionaryEnumerator GetDictionaryEnumerator()
    {
      return id.GetEnumerator();
    }

    internal bool Contains(object key)
    {
      return id.Contains(key);
    }

    internal void Remove(object key)
    {
      id.Remove(key);
    }

    internal void RemoveRange(ICollection c)
    {
      // id is just IDictionary, only has Remove method
      foreach (object key in c)
        id.Remove(key);
    }

    internal void RemoveAt(int keyIndex)
    {
      if (!isSorted)
        throw new InvalidOperationException("RemoveAt unavailable for Hashed set.");
      SortedList sl = id as SortedList;
      sl.RemoveAt(keyIndex);
    }

    internal int IndexOfKey(object key)
    {
      if (!isSorted)
        throw new InvalidOperationException("IndexOfKey unavailable for Hashed set.");
      SortedList sl = id as SortedList;
      return sl.IndexOfKey(key);
    }

    /// <summary>
    /// Lowers a key's count by times and returns true only when the key is dropped. A count of 5
    /// with times 2 leaves 3 and returns false. An absent key counts as 0, so it returns true.
    /// </summary>
    internal bool Remove(object key, int times)
    {
      if (times <= 0)
        return false;
      if (!isMultiple)
        throw new InvalidOperationException("Try to remove object many times in non-multiple set.");
      int count = CountKey(key);
      if (count <= times)
      {
        Remove(key);
        return true;
      }
      else
      {
        object countObj = id[key];
        ((Integer)(countObj)).Decrement(times);
        return false;
      }
    }

    internal void Clear()
    {
      id.Clear();
    }

    internal int Count
    {
      get
      {
        return id.Count;
      }
    }

    /// <summary>
    /// Sums all counts on each call; for a plain set this equals Count.
    /// </summary>
    internal int TotalCount
    {
      get
      {
        int retValue = 0;
        IDictionaryEnumerator en = id.GetEnumerator();
        while (en.MoveNext())
          retValue += ((Integer)(en.Value)).IntValue;
        return retValue;
      }
    }

    internal string ToString(string linker1, string linker2)
    {
      return "{" + Functions.ToString(id,linker1,linker2,isMultiple) + "}";
    }

    public override string ToString()
    {
      return ToString(",", ":");
    }

    #region Operators

    /// <summary>
    /// Every set operator calls this first, so a sorted set cannot be combined with a hashed one,
    /// nor a set with a multiset.
    /// </summary>
    static private void Check(Set set1, Set set2)
    {
      if (set1.setType != set2.setType)
        throw new ArgumentException("Different type of sets when performing set operators.");
    }

    /// <summary>
    /// Clones the larger operand and adds the smaller one's entries, so the loop covers fewer keys;
    /// multiset counts add, so a:2 with a:3 gives a:5.
    /// </summary>
    internal static Set Union(Set set1, Set set2)
    {
      Check(set1, set2);
      Set bigSet = set1.Count >= set2.Count ? set1 : set2;
      Set smallSet = set1.Count >= set2.Count ? set2 : set1;
      Set retSet = bigSet.Clone() as Set;
      IDictionaryEnumerator en = smallSet.id.GetEnumerator();
      while (en.MoveNext())
        if (retSet.isMultiple)
          retSet.Add(en.Key, ((Integer)(en.Value)).IntValue);
        else
          retSet.Add(en.Key);
      return retSet;
    }

    /// <summary>
    /// Both sizes minus the distinct keys they share, so 3 keys and 4 keys with 2 in common give 5.
    /// </summary>
    internal static int UnionSize(Set set1, Set set2)
    {
      Check(set1, set2);
      Set bigSet = set1.Count >= set2.Count ? set1 : set2;
      Set smallSet = set1.Count >= set2.Count ? set2 : set1;
      IDictionaryEnumerator en = smallSet.id.GetEnumerator();
      int retValue = set1.Count + set2.Count;
      while (en.MoveNext())
        if (bigSet.Contains(en.Key))
          --retValue;
      return retValue;
    }

    /// <summary>
    /// Keeps each shared key with the smaller of its two counts, so a:2 and a:5 give a:2; keys
    /// absent from the larger set give a minimum of 0 and are skipped.
    /// </summary>
    internal static Set Intersection(Set set1, Set set2)
    {
      Check(set1, set2);
      Set bigSet = set1.Count >= set2.Count ? set1 : set2;
      Set smallSet = set1.Count >= set2.Count ? set2 : set1;
      Set retSet = new Set(set1.setType);
      IDictionaryEnumerator en = smallSet.id.GetEnumerator();
      while (en.MoveNext())
      {
        int minValue = Math.Min(((Integer)(en.Value)).IntValue, bigSet.CountKey(en.Key));
        if (minValue > 0)
        {
          if (retSet.isMultiple)
            retSet.Add(en.Key, minValue);
          else
            retSet.Add(en.Key);
        }
      }
      return retSet;
    }

    /// <summary>
    /// Counts shared distinct keys, ignoring multiplicities.
    /// </summary>
    internal static int IntersectionSize(Set set1, Set set2)
    {
      Check(set1, set2);
      Set bigSet = set1.Count >= set2.Count ? set1 : set2;
      Set smallSet = set1.Count >= set2.Count ? set2 : set1;
      IDictionaryEnumerator en = smallSet.id.GetEnumerator();
      int retValue = 0;
      while (en.MoveNext())
        if (bigSet.Contains(en.Key))
          retValue++;
      return retValue;
    }

    /// <summary>
    /// Copies set1 and removes set2's entries; for multisets the counts are subtracted and a key
    /// goes only when its count drops to zero or below.
    /// </summary>
    internal static Set Difference(Set set1, Set set2)
    {
      Check(set1, set2);
      Set retSet = set1.Clone() as Set;
      IDictionaryEnumerator en = set2.id.GetEnumerator();
      while (en.MoveNext())
        if (retSet.isMultiple)
          retSet.Remove(en.Key, ((Integer)(en.Value)).IntValue);
        else
          retSet.Remove(en.Key);
      return retSet;
    }

    /// <summary>
    /// Predicts Difference's distinct key count without building it: a key of set1 drops only when
    /// set2's count is at least as large. With a:3 in set1 and a:2 in set2, a survives with count 1
    /// and still counts.
    /// </summary>
    internal static int DifferenceSize(Set set1, Set set2)
    {
      Check(set1, set2);
      int retSetSize = set1.Count;
      IDictionaryEnumerator en = set2.id.GetEnumerator();
      while (en.MoveNext())
      {
        int cnt = set1.CountKey(en.Key);
        if (cnt != 0 && set1.CountKey(en.Key) <= ((Integer)(en.Value)).IntValue)
          --retSetSize;
      }
      return retSetSize;
    }

    /// <summary>
    /// Union of the two one-sided differences; for multisets, a:3 against a:1 leaves a:2.
    /// </summary>
    internal static Set SymmetricDifference(Set set1, Set set2)
    {
      return Union(Difference(set1, set2), Difference(set2, set1));
    }

    internal static int SymmetricDifferenceSize(Set set1, Set set2)
    {
      return DifferenceSize(set1, set2) + DifferenceSize(set2, set1);
    }
    #endregion
  }
}
