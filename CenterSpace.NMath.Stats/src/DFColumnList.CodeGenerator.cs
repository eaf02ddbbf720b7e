/*
 * A growable array-backed list of IDFColumn items, with a version counter that stops enumerators
 * once the list changes. Add, Insert and AddRange grow the backing array through EnsureCapacity,
 * which sets Capacity. RemoveAt shifts later items left and clears the freed slot. Synchronized
 * and ReadOnly return wrappers built with the protected Tag constructor, which leaves the
 * wrapper's own array null. The wrappers override the public members, forwarding them to the
 * wrapped list either under its SyncRoot lock or with the mutators throwing NotSupportedException.
 */
using System;
using System.Collections;

namespace CenterSpace.NMath.Stats
{

  /// <summary>
  /// Holds the non-generic IList contract through explicit interface members that cast object
  /// arguments to IDFColumn. The typed members stay internal, so code outside the assembly sees the
  /// list only through those interfaces.
  /// </summary>
  [Serializable]
  internal class DFColumnList : IList, ICollection, IEnumerable, ICloneable
  {
    #region NESTED

    #region Default Collection

    //####warning          the auto grow model does not shrink the array   ####

    private const int DEFAULT_CAPACITY = 16;

    #region Data Members

    /// <summary>
    /// Only slots 0 to m_count-1 hold items; slots past m_count are unused capacity and are null
    /// after RemoveAt clears them.
    /// </summary>
    private IDFColumn[] m_array;
    /// <summary>
    /// Number of live items, and also the slot where the next Add writes.
    /// </summary>
    private int m_count;
    
    // this is to kick out iterators when the collection is modified
    [NonSerialized]
    private int m_version;

    /// <summary>
    /// Not serialized, so a deserialized list builds a new lock object on first use of SyncRoot.
    /// </summary>
    [NonSerialized]
    private object m_syncRoot;

    #endregion

    #region  Methods


    // convert this thing to an array
    internal IDFColumn[] ToArray()
    {
      // Sized to Count rather than Capacity, so the result holds exactly the live items.
      IDFColumn[]  arr = new IDFColumn [ Count ]; 
      CopyTo ( arr );
      return arr;
    }


    #endregion

    #region  Construct / Clone

    /// <summary>
    /// The wrapper locks on the given list's SyncRoot for each call, so code that locks that same
    /// root can group several calls into one atomic step.
    /// </summary>
    internal static DFColumnList Synchronized( DFColumnList list ) 
    {
      if ( list == null)
        throw new ArgumentNullException("list");
      return new SyncDFColumnList ( list );
    }
    /// <summary>
    /// The wrapper holds a reference to the list, not a copy, so later changes made through the
    /// original list show through it.
    /// </summary>
    internal static DFColumnList ReadOnly( DFColumnList list ) 
    {
      if ( list == null)
        throw new ArgumentNullException("list");
      return new ReadOnlyDFColumnList ( list );
    }
    internal DFColumnList () 
    {
      m_array = new DFColumn[ DEFAULT_CAPACITY ];
    }

    internal DFColumnList ( int capacity ) 
    {
      m_array = new DFColumn [ capacity ];
    }

    /// <summary>
    /// Starts with capacity equal to the source count, so the copy has no spare room until its
    /// first growth.
    /// </summary>
    internal DFColumnList ( DFColumnList c ) 
    {
      m_array = new DFColumn[c.Count];
      AddRange ( c );
    }


    internal DFColumnList ( DFColumn[] a ) 
    {
      m_array = new DFColumn [a.Length];
      AddRange ( a );
    }


    protected enum Tag { Default }

    /// <summary>
    /// Used only by the wrappers, which hold no items themselves and forward every overridden
    /// member to the inner list.
    /// </summary>
    protected DFColumnList(Tag t) 
    {
      m_array = null;
    }

    #endregion
    #region ICollection

    public virtual int Count
    {
      get
      {
        return m_count;
      }
    }

    internal virtual void CopyTo( IDFColumn[] array ) 
    {
      this.CopyTo(array, 0);
    }

    internal virtual void CopyTo( IDFColumn[] array, int start ) 
    {
      // GetUpperBound(0) + 1 is the array length, so the destination needs at least m_count slots
      // from start onward; e.g. length 10, start 4, count 7 throws.
      if (m_count > array.GetUpperBound(0) + 1 - start )
        throw new ArgumentException("Destination array was not long enough.");

      Array.Copy (m_array,  0,  array,  start,  m_count);
    }

    public virtual bool IsSynchronized
    {
      // Array.IsSynchronized is false for arrays, so a plain list reports false here.
      get { return m_array.IsSynchronized; }
    }

    public virtual object SyncRoot
    {
      // A dedicated lock object that stays the same for the life of the list, even when Capacity,
      // Clear or growth replace the backing array.
      get
      {
        if ( m_syncRoot == null )
          System.Threading.Interlocked.CompareExchange( ref m_syncRoot, new object(), null );
        return m_syncRoot;
      }
    }
    #endregion
    #region IList

    internal virtual IDFColumn this[ int index ]
    {
      get 
      {    
        // Accepts 0 to Count-1 only; unused capacity slots past Count are rejected even though the
        // array has them.
        ValidateIndex ( index ); // throws 
        return m_array[index];
      }
      set 
      {     
        ValidateIndex ( index ); // throws 
        ++m_version;
        m_array[index] = value;
      }
    }
    internal virtual int Add( IDFColumn item )
    {
      // Grows only when the array is full; with 16 slots and 16 items the array doubles to 32.
      if ( m_count == m_array.Length )
        EnsureCapacity ( m_count + 1);
      m_array[m_count] = item;
      m_version++;
      // Post-increment returns the index the item was stored at, then bumps the count.
      return m_count++;
    }

    public virtual void Clear()
    {
      ++m_version;
      // Replaces the array instead of clearing it, so a list that had grown large returns to 16
      // slots.
      m_array = new IDFColumn[ DEFAULT_CAPACITY ];
      m_count = 0;
    }


    public virtual Object Clone() 
    {
      // The new list's capacity equals Count, so after CopyTo the array is exactly full and its
      // length is the right count. An empty source gives a zero-length array, which the first Add
      // grows to DEFAULT_CAPACITY. Array.Copy copies the element references, so the columns are
      // not cloned.
      DFColumnList newColl = new DFColumnList( this.Count );
      this.CopyTo ( newColl.m_array, 0 );
      newColl.m_count = newColl.m_array.Length;
      // Copying the version has no effect on enumerators, which hold the version of the list they
      // were made from.
      newColl.m_version = m_version;
      return newColl;
    }

    internal virtual bool Contains( IDFColumn item )
    {
      // Calls Equals on each stored element with the argument, so the match uses the element's own
      // equality.
      for ( int i=0; i != m_count; ++i )
        if ( m_array[i].Equals(item) )
          return true;
      return false;
    }

    internal virtual int IndexOf( IDFColumn item )
    {
      for ( int i=0; i != m_count; ++i )
        if ( m_array[i].Equals(item) )
          return i;
      return -1;
    }

    internal virtual void Insert(int index, IDFColumn item)
    {
      // allowEqualEnd lets index equal Count, which appends; with 3 items, Insert accepts 0 to 3.
      ValidateIndex ( index, true ); 
      if ( m_count == m_array.Length )
        EnsureCapacity ( m_count + 1);
      // Shifts items index to Count-1 up one slot, starting from the end, to open a gap; this step
      // is skipped when appending.
      if ( index < m_count )
        Array.Copy (m_array,  index,  m_array,  index+1,  m_count - index);

	  m_array[ index ] = item;
      m_count++;
      m_version++;
    }

    internal virtual void Remove( IDFColumn item )
    {
      int i = IndexOf ( item );
      if (i < 0 )
        throw new ArgumentException
        ("Cannot remove the specified item because it was not found " +
          "in the specified Collection.");
      ++m_version;
      RemoveAt( i );
    }
    internal virtual void RemoveAt( int index )
    {
      ValidateIndex( index ); // throws

      // Decrementing first makes m_count - index the number of items after the removed one; e.g.
      // removing index 1 of 4 moves the 2 items from slots 2 and 3 to slots 1 and 2.
      m_count--;
      if ( index < m_count )
        Array.Copy(m_array,  index+1,  m_array,  index,  m_count - index);
      
      // Copies one null into the slot just freed at the old end, so the array drops its reference
      // to the moved item.
      IDFColumn[] temp = new IDFColumn[1];
      Array.Copy( temp, 0, m_array, m_count, 1 );   
      m_version++;
    }


    public virtual bool IsFixedSize
    {
      get { return false; }
    }
    public virtual bool IsReadOnly
    {
      get { return false; }
    }

    public virtual DFColumnListEnumerator GetEnumerator()
    {
      return new Enumerator(this);
    }
    #endregion

    #region Misc

    /// <summary>
    /// The setter clamps values below Count up to Count, so items are never dropped. A value of 0
    /// on an empty list gives a fresh 16-slot array instead of an empty one.
    /// </summary>
    internal virtual int Capacity 
    {
      get 
      {
        return m_array.Length;
      }
      set 
      {
        if (value < m_count)
          value = m_count;

        if (value != m_array.Length)
        {
          if (value > 0) 
          {
            DFColumn[] newarr = new DFColumn[ value ];
            Array.Copy ( m_array, newarr, m_count );
            m_array = newarr;
          }
          else 
          {
            m_array = new DFColumn[ DEFAULT_CAPACITY ];
          }
        }
      }
    }

    internal virtual int AddRange ( DFColumnList x )
    {
      // Grows even when the items would exactly fill the array. Growth doubles or jumps straight
      // to the needed size; e.g. length 16, count 10, adding 40 needs 50, which is more than 32,
      // so capacity becomes 50.
      if ( m_count  + x.Count >= m_array.Length)
        EnsureCapacity ( m_count + x.Count );
      x.CopyTo ( m_array, m_count );
      m_count += x.Count;
      m_version++;
      return m_count;
    }

    internal virtual int AddRange ( DFColumn[] x )
    {
      if ( m_count  + x.Length >= m_array.Length)
        EnsureCapacity ( m_count + x.Length );
      Array.Copy ( x, 0, m_array, m_count, x.Length );
      m_count += x.Length;
      m_version++;
      return m_count;
    }

    /// <summary>
    /// On an empty list this sets Capacity to 0, which the setter turns into a 16-slot array.
    /// </summary>
    internal virtual void TrimToSize() 
    {
      Capacity = m_count;
    }

    #endregion
    #region Implementation

    private void ValidateIndex( int i ) 
    {
      ValidateIndex ( i, false );
    }

    private void ValidateIndex( int i, bool allowEqualEnd ) 
    {
      // The upper bound is Count-1 for reading, writing and removing, and Count when inserting. An
      // empty list therefore rejects every index except an Insert at 0.
      int max = (allowEqualEnd) ? (m_count) : (m_count-1);
      if (i < 0 || i > max )
        throw new ArgumentOutOfRangeException
          ( "Index was out of range.  Must be non-negative and less than the size of the collection.",
             "Specified argument was out of the range of valid values.");
    }

    private void EnsureCapacity( int min )
    {
      // Doubling keeps repeated Adds from copying the array each time; a zero-length array, as
      // made by Clone of an empty list, restarts at DEFAULT_CAPACITY.
      int newCapacity = (m_array.Length == 0) ? DEFAULT_CAPACITY : m_array.Length * 2;
      if ( newCapacity < min)
        newCapacity = min;
      Capacity = newCapacity;
    }

    #endregion

    #region Explicit Interface Implementations

    void ICollection.CopyTo( Array array, int start ) 
    {
      // Copies element by element, so any array whose element type accepts IDFColumn works.
      IDFColumn[] items = ToArray();
      Array.Copy ( items, 0, array, start, items.Length );
    }

    object IList.this[ int i ]
    {
      get { return this[i]; }
      // A value that is not an IDFColumn throws InvalidCastException before the index is checked.
      set { this[i] = (IDFColumn)value; }
    }

    int IList.Add( object x )
    {
      return Add( (IDFColumn)x );
    }

    bool IList.Contains( object x )
    {
      return Contains( (IDFColumn)x );
    }

    int IList.IndexOf( object x )
    {
      return IndexOf( (IDFColumn)x );
    }

    void IList.Insert( int pos, object x )
    {
      Insert( pos, (IDFColumn)x );
    }

    void IList.Remove( object x )
    {
      Remove( (IDFColumn)x );
    }

    void IList.RemoveAt( int pos )
    {
      RemoveAt( pos );
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      // Enumerator implements both interfaces, so this cast always succeeds for the base list's
      // enumerator.
      return (IEnumerator)GetEnumerator();
    }

    #endregion

    #region Data Members
    /// <summary>
    /// Records the list's version at creation and starts before the first item, at index -1.
    /// </summary>
    private class Enumerator : IEnumerator, DFColumnListEnumerator
    {
      private DFColumnList m_collection;
      private int m_index;
      private int m_version;

      #region  Methods

      internal Enumerator( DFColumnList tc ) 
      {
        m_collection = tc;
        m_index = -1;
        m_version = tc.m_version;
      }

           
      public IDFColumn Current 
      {
        // Reads through the list indexer, so Current before the first MoveNext or past the end
        // throws ArgumentOutOfRangeException.
        get { return ( m_collection[m_index] ); }
      }

      public bool MoveNext() 
      {
        // Any Add, Insert, Remove, set or Clear after creation changes the version, so the next
        // MoveNext throws.
        if ( m_version != m_collection.m_version )
          throw new InvalidOperationException
          ("Collection was modified; enumeration operation may not execute.");

        ++m_index;
        return ( m_index < m_collection.Count ) ? true : false;

      }

      /// <summary>
      /// Keeps the saved version, so Reset does not make an enumerator usable again after the list
      /// has changed.
      /// </summary>
      public void Reset() 
      {
        m_index = -1;
      }



      #endregion
      #region Explicit Interface Implementations

      object IEnumerator.Current 
      {
        get
        {
          return Current;
        }
      }
 
      #endregion
    }
    #endregion

    #endregion


    #endregion



    /// <summary>
    /// Typed enumerator contract returned by GetEnumerator, giving Current as IDFColumn without a
    /// cast.
    /// </summary>
    internal interface DFColumnListEnumerator
    {
     IDFColumn Current 
     { 
       get;
     }

     bool MoveNext();

     void Reset();
    }
    #region Synchronized Collection Wrapper

    /// <summary>
    /// Every member that touches items is overridden, because the inherited fields of this wrapper
    /// are left null by the Tag constructor.
    /// </summary>
    private class SyncDFColumnList : DFColumnList 
    {
    #region  Methods

      internal SyncDFColumnList( DFColumnList list ) : base ( Tag.Default )
      {
        // The root is captured once. The inner list's SyncRoot does not change, so it stays equal
        // to it.
        m_root = list.SyncRoot;
        m_collection = list;
      }



      internal override void CopyTo ( IDFColumn[] array ) 
      {
        lock ( m_root )
          m_collection.CopyTo ( array );
      }
      internal override void CopyTo ( IDFColumn[] array, int start ) 
      {
        lock ( m_root )
          m_collection.CopyTo ( array, start );
      }
      public override int Count
      {
        get
        {
          lock ( m_root )
            return m_collection.Count;
        }
      }

      public override bool IsSynchronized
      {
        get { return true; }
      }

      public override object SyncRoot
      {
        get { return m_root; }
      }
      internal override IDFColumn this[ int i ]
      {
        get 
        {
          lock ( m_root )
            return m_collection[i];
        }
        set 
        {
          lock ( m_root )
            m_collection[i] = value;
        }
      }       
      internal override int Add( IDFColumn x )
      {
        lock ( m_root )
          return m_collection.Add( x );
      }       
      public override void Clear()
      {
        lock ( m_root )
          m_collection.Clear();
      }      
      internal override bool Contains( IDFColumn x )
      {
        lock ( m_root )
          return m_collection.Contains( x ) ;
      }       
      internal override int IndexOf( IDFColumn x )
      {
        lock ( m_root )
          return m_collection.IndexOf( x );
      }       
      internal override void Insert( int pos, IDFColumn x )
      {
        lock ( m_root )
          m_collection.Insert( pos, x );
      }       
      internal override void Remove( IDFColumn x )
      {
        lock ( m_root )
          m_collection.Remove( x );
      }       
      internal override void RemoveAt( int pos )
      {
        lock ( m_root )
          m_collection.RemoveAt( pos );
      }
      public override bool IsFixedSize
      {
        get { return m_collection.IsFixedSize; }
      } 
      public override bool IsReadOnly
      {
        get { return m_collection.IsReadOnly; }
      }

      public override DFColumnListEnumerator GetEnumerator() 
      {
        // Only the creation of the enumerator is locked; a caller walking it alongside writers
        // must hold SyncRoot for the whole loop.
        lock ( m_root )
          return m_collection.GetEnumerator();
      }

    #endregion


    #region Misc

            
      internal override int Capacity 
      {
        get
        {
          lock ( m_root )
            return m_collection.Capacity;
        }

        set
        {
          lock ( m_root )
            m_collection.Capacity = value;
        }
      }         
      internal override int AddRange( DFColumnList x )
      {
        lock ( m_root )
          return m_collection.AddRange( x );
      }        
      internal override int AddRange( DFColumn[] x )
      {
        lock ( m_root )
          return m_collection.AddRange( x );
      }
        #endregion

    #region Data Members

    private DFColumnList m_collection;
    private Object m_root;

       #endregion
    }

    #endregion



    #region ReadOnly Collection Wrapper


    /// <summary>
    /// Reads forward to the inner list, and each mutator, including the Capacity setter, throws
    /// NotSupportedException.
    /// </summary>
    private class ReadOnlyDFColumnList : DFColumnList 
    {

    #region Data Members

    private DFColumnList m_collection;

      #endregion


      #region  Methods

      internal ReadOnlyDFColumnList( DFColumnList list ) : base ( Tag.Default )
      {
        m_collection = list;
      }


      internal override void CopyTo ( IDFColumn[] array ) 
      {
        m_collection.CopyTo ( array );
      }
      internal override void CopyTo ( IDFColumn[] array, int start ) 
      {
        m_collection.CopyTo ( array, start );
      }
      public override int Count
      {
        get
        {
          return m_collection.Count;
        }
      }

      public override bool IsSynchronized
      {
        get { return m_collection.IsSynchronized; }
      }

      public override object SyncRoot
      {
        get { return m_collection.SyncRoot; }
      }


      internal override IDFColumn this[ int i ]
      {
        get 
        {
          return m_collection[i];
        }
        set 
        {
          throw new NotSupportedException
            ("This is a Read Only Collection and can not be modified");
        }
      }
      internal override int Add( IDFColumn x )
      {
        throw new NotSupportedException
          ("This is a Read Only Collection and can not be modified");
      }
      public override void Clear()
      {
        throw new NotSupportedException
          ("This is a Read Only Collection and can not be modified");
      }
      internal override bool Contains( IDFColumn x )
      {
        return m_collection.Contains( x ) ;
      }
      internal override int IndexOf( IDFColumn x )
      {
        return m_collection.IndexOf( x );
      }
      internal override void Insert( int pos, IDFColumn x )
      {
        throw new NotSupportedException
          ("This is a Read Only Collection and can not be modified");
      }
      internal override void Remove( IDFColumn x )
      {
        throw new NotSupportedException
          ("This is a Read Only Collection and can not be modified");
      }
      internal override void RemoveAt( int pos )
      {
        throw new NotSupportedException
          ("This is a Read Only Collection and can not be modified");
      }
      /// <summary>
      /// Reports fixed size and read-only no matter what the inner list reports, since this wrapper
      /// rejects every change.
      /// </summary>
      public override bool IsFixedSize
      {
        get { return true; }
      } 
      public override bool IsReadOnly
      {
        get { return true; }
      }

      /// <summary>
      /// Returns the inner list's enumerator, which still throws if the inner list is changed
      /// through another reference during the loop.
      /// </summary>
      public override DFColumnListEnumerator GetEnumerator() 
      {
        return m_collection.GetEnumerator();
      }

    #endregion


    #region Misc
      internal override int Capacity 
      {
        get
        {
          return m_collection.Capacity;
        }

        set
        {
          throw new NotSupportedException
            ("This is a Read Only Collection and can not be modified");
        }
      }
      internal override int AddRange( DFColumnList x )
      {
        throw new NotSupportedException
          ("This is a Read Only Collection and can not be modified");
      }
      internal override int AddRange( DFColumn[] x )
      {
        throw new NotSupportedException
          ("This is a Read Only Collection and can not be modified");
      }
    #endregion
    }
    #endregion

  }
}
