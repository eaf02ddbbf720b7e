/*
 * Stores ints in an array that grows by doubling, with a live count and a version number that
 * every write bumps so that enumerators can notice changes. The typed members serve internal
 * callers, while the explicit IList, ICollection and IEnumerable members unbox objects and forward
 * to them, so both paths reach the same virtual methods. Synchronized and ReadOnly return nested
 * subclasses built with the storage-less Tag constructor; these override most virtual members to
 * forward each call to the wrapped list, one taking the wrapped list's SyncRoot lock around each
 * call and the other throwing NotSupportedException on writes.
 */
using System;
using System.Collections;

namespace CenterSpace.NMath.Stats
{

  /// <summary>
  /// A growable list of ints. The backing array holds m_count live values and has spare slots past
  /// them. m_version changes on each write so that enumerators can detect changes.
  /// </summary>
  [Serializable]
  internal class IntList : IList, ICloneable
  {
    #region Constructors

    /// <summary>
    /// Starts empty with room for DEFAULT_CAPACITY (16) values before the first growth.
    /// </summary>
    internal IntList()
    {
      m_array = new int[IntList.DEFAULT_CAPACITY];
    }

    /// <summary>
    /// A capacity of zero is allowed, and the first Add then grows the array to DEFAULT_CAPACITY. A
    /// negative capacity makes the array allocation throw.
    /// </summary>
    internal IntList( int capacity )
    {
      m_array = new int[capacity];
    }

    /// <summary>
    /// Copies the live values of c, not its capacity or version. Because AddRange grows on an exact
    /// fit, a 5-value source ends with capacity 10, and an empty one ends with 16.
    /// </summary>
    internal IntList( IntList c )
    {
      m_array = new int[c.Count];
      // The array is already sized exactly; AddRange still grows it whenever it ends up full.
      AddRange( c );
    }

    internal IntList( int[] a )
    {
      m_array = new int[a.Length];
      // Sizing works as in the list copy: a 5-element array leaves capacity 10 and an empty array
      // leaves 16. The values are copied, so later changes to a do not reach the list.
      AddRange( a );
    }

    protected enum Tag { Default };

    /// <summary>
    /// Used only by the wrapper classes, which keep no storage of their own and pass every call on
    /// to the list they wrap.
    /// </summary>
    protected IntList( Tag t )
    {
      // With no array here, a wrapper must override any member that reads m_array so that the call
      // reaches the wrapped list instead.
      m_array = null;
    }

    #endregion

    #region Methods

    #region Populating a Collection from another Collection

    /// <summary>
    /// Returns a new array of exactly Count values. It goes through the virtual Count and CopyTo,
    /// so on a wrapper it copies the wrapped list's values.
    /// </summary>
    internal int[] ToArray()
    {
      int[] array = new int[this.Count];
      CopyTo( array );
      return array;
    }

    /// <summary>
    /// Wrapping a list that is already synchronized shares its lock, because the new wrapper takes
    /// that list's SyncRoot.
    /// </summary>
    internal static IntList Synchronized( IntList list )
    {
      if ( list == null )
        throw new ArgumentNullException( "list" );
      return new SyncIntList( list );
    }

    /// <summary>
    /// The result is a view over list, not a copy, so later changes made through list show through
    /// it.
    /// </summary>
    internal static IntList ReadOnly( IntList list )
    {
      if ( list == null )
        throw new ArgumentNullException( "list" );
      return new ReadOnlyIntList( list );
    }
    #endregion

    #region Gettting information about a Collection

    public virtual int Count
    {
      get { return this.m_count; }
    }

    internal virtual void CopyTo( int[] array )
    {
      this.CopyTo( array, 0 );
    }

    internal virtual void CopyTo( int[] array, int start )
    {
      // Needs count slots from start onward; a 10-slot array with start 7 can take at most 3
      // values.
      if ( m_count > array.GetUpperBound( 0 ) + 1 - start )
        throw new System.ArgumentException( "Destination array was not long enough." );

      // Copies only the live values; spare slots past m_count are not copied.
      Array.Copy( this.m_array, 0, array, start, m_count );
    }

    /// <summary>
    /// Goes through ToArray so that wrappers, whose own array is null, copy the wrapped values.
    /// Array.Copy then converts each int to the target's element type, so an object[] target
    /// receives boxed ints.
    /// </summary>
    void System.Collections.ICollection.CopyTo( System.Array array, int start )
    {
      int[] items = ToArray();
      Array.Copy( items, 0, array, start, items.Length );
    }

    public virtual bool IsSynchronized
    {
      // A bare array is never synchronized.
      get { return m_array.IsSynchronized; }
    }

    public virtual object SyncRoot
    {
      // A dedicated lock object that stays the same for the life of the list, even when Capacity,
      // Clear or growth replace the backing array.
      get
      {
        // If two threads race, CompareExchange keeps only the first object stored, and both
        // threads return that one.
        if ( m_syncRoot == null )
          System.Threading.Interlocked.CompareExchange( ref m_syncRoot, new object(), null );
        return m_syncRoot;
      }
    }
    #endregion

    #region Reading and Writing values in a Collection

    /// <summary>
    /// Bounds are checked against Count, not the array length, so spare slots past Count can't be
    /// read or written. A write bumps the version even when the value is unchanged, which stops any
    /// open enumerator.
    /// </summary>
    internal virtual int this[int index]
    {
      get
      {
        ValidateIndex( index );
        return m_array[index];
      }
      set
      {
        ValidateIndex( index );
        ++m_version;
        m_array[index] = value;
      }
    }

    #region IList explicit interface methods

    /// <summary>
    /// Unboxing the setter's value throws InvalidCastException for a non-int and
    /// NullReferenceException for null. The same holds for the other object overloads below.
    /// </summary>
    object System.Collections.IList.this[int i]
    {
      get
      {
        return ( this[i] );
      }
      set
      {
        this[i] = ( int )value;
      }
    }

    #endregion
    #endregion

    #region Adding Values and Collections to a Collection

    /// <summary>
    /// Grows only when the array is full: with capacity 16 and 16 values, adding a 17th doubles the
    /// capacity to 32.
    /// </summary>
    internal virtual int Add( int item )
    {
      if ( m_count == m_array.Length )
        EnsureCapacity( m_count + 1 );
      m_array[m_count] = item;
      m_version++;

      // Returns the index of the new item, then increments, as IList.Add requires.
      return m_count++;
    }

    #region IList explicit interface methods

    int System.Collections.IList.Add( object x )
    {
      return ( this.Add( ( int )x ) );
    }

    #endregion
    #endregion

    #region Creating Copies of a Collection

    /// <summary>
    /// Copies the values into a new, separate array, so later writes to either list do not affect
    /// the other.
    /// </summary>
    public virtual object Clone()
    {
      IntList newColl = new IntList( this.Count );

      // The copy gets exact capacity Count. When that is zero, the next Add grows it to
      // DEFAULT_CAPACITY.
      this.CopyTo( newColl.m_array, 0 );

      newColl.m_count = newColl.m_array.Length;
      newColl.m_version = m_version;

      return ( newColl );
    }

    #endregion

    #region Comparing Two Collections

    /// <summary>
    /// Scans only the live values, so a zeroed spare slot never matches 0.
    /// </summary>
    internal virtual bool Contains( int item )
    {
      for ( int i = 0; i != m_count; ++i )
      {
        if ( m_array[i].Equals( item ) )
          return ( true );
      }
      return ( false );
    }

    #region IList explicit interface methods

    bool System.Collections.IList.Contains( object x )
    {
      return ( this.Contains( ( int )x ) );
    }

    #endregion
    #endregion

    #region Finding Values in a Collection

    /// <summary>
    /// Returns the first matching position, so for [4,9,4] IndexOf(4) gives 0. A result of -1 means
    /// the value is absent.
    /// </summary>
    internal virtual int IndexOf( int item )
    {
      for ( int i = 0; i != m_count; ++i )
      {
        if ( m_array[i].Equals( item ) )
          return i;
      }
      return -1;
    }

    #region IList explicit interface methods

    int System.Collections.IList.IndexOf( object x )
    {
      return ( this.IndexOf( ( int )x ) );
    }

    #endregion
    #endregion
    #region Removing Values and Collections in a Collection

    /// <summary>
    /// Shifts the later values down one place. For [5,6,7,8], RemoveAt(1) copies 7 and 8 to
    /// positions 1 and 2, giving [5,7,8] with count 3. Capacity is kept.
    /// </summary>
    internal virtual void RemoveAt( int index )
    {
      ValidateIndex( index );
      m_count--;
      if ( index < m_count )
        System.Array.Copy( m_array, index + 1, m_array, index, m_count - index );
      // Zeroes the slot left empty at the end, so no stale value remains past m_count.
      int[] tmp = new int[1];
      System.Array.Copy( tmp, 0, m_array, m_count, 1 );
      ++m_version;
    }

    #region IList explicit interface methods

    void System.Collections.IList.RemoveAt( int pos )
    {
      this.RemoveAt( pos );
    }

    #endregion
    #endregion

    #region Inserting Values and Collections into a Collection

    /// <summary>
    /// Array.Copy handles the overlapping shift. For [5,7,8], Insert(1, 6) moves 7 and 8 up to give
    /// [5,7,7,8], then writes 6 at position 1 to give [5,6,7,8].
    /// </summary>
    internal virtual void Insert( int index, int item )
    {
      // An index equal to Count is allowed, which makes Insert append.
      ValidateIndex( index, true );

      // Growth must come before the shift, because the shift writes one slot past the current
      // count.
      if ( m_count == m_array.Length ) EnsureCapacity( m_count + 1 );

      if ( index < m_count )
      {
        System.Array.Copy( m_array, index, m_array, index + 1, m_count - index );
      }

      m_array[index] = item;
      m_count++;
      ++m_version;
    }

    #region IList explicit interface methods

    void System.Collections.IList.Insert( int pos, object x )
    {
      this.Insert( pos, ( int )x );
    }

    #endregion
    #endregion

    #region Iterating through a Collection

    /// <summary>
    /// Lets internal callers read int values without the boxing that IEnumerator.Current needs.
    /// </summary>
    internal interface IIntListEnumerator
    {
      int Current { get; }
      bool MoveNext();
      void Reset();
    }

    internal virtual IIntListEnumerator GetEnumerator()
    {
      return ( new Enumerator( this ) );
    }

    /// <summary>
    /// Records the list's version when created, and MoveNext throws once any write has changed it.
    /// Reset only rewinds the index and keeps the old version, so after a change the enumerator
    /// stays unusable.
    /// </summary>
    private class Enumerator : System.Collections.IEnumerator, IIntListEnumerator
    {
      internal Enumerator( IntList tc )
      {
        m_collection = tc;
        m_index = -1;
        m_version = tc.m_version;
      }

      public int Current
      {
        // There is no check on version or bounds here; the list indexer throws before MoveNext and
        // after the end.
        get { return m_collection[m_index]; }
      }

      public bool MoveNext()
      {
        if ( m_version != m_collection.m_version )
          throw new System.InvalidOperationException( "Collection was modified; enumeration operation may not execute." );

        ++m_index;
        // Returns false once the index reaches Count. Each further MoveNext moves the index
        // farther past the end and still returns false.
        return ( m_index >= ( m_collection.Count ) ) ? false : true;
      }

      public void Reset()
      {
        m_index = -1;
      }

      #region IEnumerator explicit interface methods

      object System.Collections.IEnumerator.Current
      {
        get
        {
          return ( Current );
        }
      }

      #endregion

      private IntList m_collection;
      private int m_index;
      private int m_version;
    }

    #region IEnumerable explicit interface methods

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return ( System.Collections.IEnumerator ) GetEnumerator();
    }

    #endregion

    #endregion
    #endregion

    #region Properties

    public virtual bool IsFixedSize
    {
      get { return false; }
    }

    public virtual bool IsReadOnly
    {
      get { return false; }
    }

    /// <summary>
    /// Shrinking through the setter copies only the live values into a smaller array. With 5
    /// values, setting 3 ends with capacity 5 because of the clamp.
    /// </summary>
    internal virtual int Capacity
    {
      get { return m_array.Length; }

      set
      {
        // Capacity never drops below Count. Setting zero, or a value that clamps to zero, resets
        // to DEFAULT_CAPACITY instead of an empty array.
        if ( value < m_count )
        {
          value = m_count;
        }

        if ( value != m_array.Length )
        {
          if ( value > 0 )
          {
            int[] newArray = new int[value];
            System.Array.Copy( m_array, newArray, m_count );
            m_array = newArray;
          }
          else
          {
            m_array = new int[DEFAULT_CAPACITY];
          }
        }
      }
    }

    /// <summary>
    /// Returns the new Count, not an index. Because of the &gt;= test, even an empty range added to
    /// a full 16-slot list grows it to 32, and the version is bumped whatever the range size.
    /// </summary>
    internal virtual int AddRange( IntList x )
    {
      // Uses >=, so a range that exactly fills the array still grows it; 10 + 6 into 16 grows to
      // 32.
      if ( m_count + x.Count >= m_array.Length )
        EnsureCapacity( m_count + x.Count );
      x.CopyTo( m_array, m_count );
      m_count += x.Count;
      m_version++;
      return this.m_count;
    }

    /// <summary>
    /// Growth and the return value follow the same rules as the IntList overload. The values of x
    /// are copied, not referenced.
    /// </summary>
    internal virtual int AddRange( int[] x )
    {
      if ( m_count + x.Length >= m_array.Length )
        EnsureCapacity( m_count + x.Length );
      System.Array.Copy( x, 0, m_array, m_count, x.Length );
      m_count += x.Length;
      m_version++;
      return this.m_count;
    }

    /// <summary>
    /// Replaces the array instead of zeroing it, so a large list drops back to 16 slots.
    /// </summary>
    public virtual void Clear()
    {
      m_version++;
      m_array = new int[DEFAULT_CAPACITY];
      m_count = 0;
    }
    
    /// <summary>
    /// Removes only the first occurrence found by IndexOf. A missing value throws instead of
    /// returning false.
    /// </summary>
    internal virtual void Remove( int item )
    {
      int index = IndexOf( item );
      if ( index < 0 )
      {
        throw new System.ArgumentException( "Cannot remove the specified item because it was not found in the specified Collection." );
      }
      
      // The version is bumped here and again inside RemoveAt; enumerators only check that it
      // differs.
      m_version++;
      RemoveAt( index );
    }

    /// <summary>
    /// Sets the capacity to Count. An empty list ends with 16 slots, not 0, because the setter
    /// turns zero into DEFAULT_CAPACITY.
    /// </summary>
    internal virtual void TrimToSize()
    {
       this.Capacity = m_count;
    }

    #region IList explicit interface methods

    void IList.Remove( object x )
    {
      this.Remove( ( int )x );
    }

    #endregion // IList explicit interface methods
    #endregion // Properties

    #region internal methods

    private void ValidateIndex( int i )
    {
      this.ValidateIndex( i, false );
    }

    /// <summary>
    /// On an empty list max is -1, so every index fails except 0 when allowEqualEnd is set, which
    /// lets Insert(0, x) work.
    /// </summary>
    private void ValidateIndex( int i, bool allowEqualEnd )
    {
      int max = ( allowEqualEnd ) ? m_count : m_count - 1;
      if ( i < 0 || i > max )
        throw
         new System.ArgumentOutOfRangeException(
               "Index was out of range.  Must be non-negative and less than the size of the collection.",
               "Specified argument was out of the range of valid values." );
    }

    /// <summary>
    /// An empty array grows to DEFAULT_CAPACITY first, so a length of 0 needing 1 becomes 16.
    /// </summary>
    private void EnsureCapacity( int min )
    {
      // Doubles the size, or uses the minimum if that is larger: 16 needing 40 becomes 40.
      int newCapacity = ( ( m_array.Length == 0 ) ?
                           IntList.DEFAULT_CAPACITY : m_array.Length * 2 );
      if ( newCapacity < min ) newCapacity = min;
      Capacity = newCapacity;
    }

    #endregion // internal methods

    #region Fields

    private const int DEFAULT_CAPACITY = 16;

    /// <summary>
    /// Its length is the capacity. Only the first m_count slots hold values, and the rest hold
    /// zero.
    /// </summary>
    private int[] m_array;
    private int m_count;

    /// <summary>
    /// Not serialized, so a deserialized list starts at version 0.
    /// </summary>
    [NonSerialized]
    private int m_version;

    /// <summary>
    /// Not serialized either, so SyncRoot creates a new lock object on first use after
    /// deserialization.
    /// </summary>
    [NonSerialized]
    private object m_syncRoot;

    #endregion

    #region class SyncIntList
    /// <summary>
    /// Each call holds the lock on m_root only for its own duration. A check followed by a write,
    /// such as Contains then Add, needs the caller to lock SyncRoot around both calls.
    /// </summary>
    private class SyncIntList : IntList
    {
      internal SyncIntList( IntList list )
        : base( Tag.Default )
      {
        // The wrapper takes the list's SyncRoot, which does not change, so it stays equal to it.
        m_root = list.SyncRoot;
        m_collection = list;
      }

      internal override void CopyTo( int[] array )
      {
        lock ( m_root )
          m_collection.CopyTo( array );
      }

      internal override void CopyTo( int[] array, int start )
      {
        lock ( m_root )
          m_collection.CopyTo( array, start );
      }


      public override int Count
      {
        get { lock ( m_root ) return m_collection.Count; }
      }

      public override bool IsSynchronized
      {
        get { return true; }
      }

      public override object SyncRoot
      {
        get { return m_root; }
      }

      internal override int this[int i]
      {
        get { lock ( m_root ) return m_collection[i]; }
        set { lock ( m_root ) m_collection[i] = value; }
      }

      internal override int Add( int x )
      {
        lock ( m_root ) return m_collection.Add( x );
      }

      public override void Clear()
      {
        lock ( m_root ) m_collection.Clear();
      }

      internal override bool Contains( int x )
      {
        lock ( m_root ) return m_collection.Contains( x );
      }

      internal override int IndexOf( int x )
      {
        lock ( m_root ) return m_collection.IndexOf( x );
      }

      internal override void Insert( int pos, int x )
      {
        lock ( m_root ) m_collection.Insert( pos, x );
      }

      internal override void Remove( int x )
      {
        lock ( m_root ) m_collection.Remove( x );
      }

      internal override void RemoveAt( int pos )
      {
        lock ( m_root ) m_collection.RemoveAt( pos );
      }

      public override bool IsFixedSize
      {
        // These read fixed values and need no lock.
        get { return m_collection.IsFixedSize; }
      }

      public override bool IsReadOnly
      {
        get { return m_collection.IsReadOnly; }
      }

      internal override IIntListEnumerator GetEnumerator()
      {
        // Only creating the enumerator is locked; iterating over it takes no lock.
        lock ( m_root ) return m_collection.GetEnumerator();
      }

      internal override int Capacity
      {
        get { lock ( m_root ) return m_collection.Capacity; }
        set { lock ( m_root ) m_collection.Capacity = value; }
      }

      internal override int AddRange( IntList x )
      {
        lock ( m_root ) return m_collection.AddRange( x );
      }

      internal override int AddRange( int[] x )
      {
        lock ( m_root ) return m_collection.AddRange( x );
      }

      private IntList m_collection;
      private object m_root;
    }
    #endregion

    #region class ReadOnlyIntList
    /// <summary>
    /// Reads pass straight to the wrapped list and take no lock of their own, and every write
    /// member throws NotSupportedException. SyncRoot and IsSynchronized come from the wrapped list,
    /// so a read-only view of a synchronized list reports true and shares its lock.
    /// </summary>
    private class ReadOnlyIntList : IntList
    {
      internal ReadOnlyIntList( IntList list )
        : base( Tag.Default )
      {
        m_collection = list;
      }

      internal override void CopyTo( int[] array )
      {
        m_collection.CopyTo( array );
      }

      internal override void CopyTo( int[] array, int start )
      {
        m_collection.CopyTo( array, start );
      }

      public override int Count
      {
        get { return m_collection.Count; }
      }

      public override bool IsSynchronized
      {
        get { return m_collection.IsSynchronized; }
      }

      public override object SyncRoot
      {
        get { return m_collection.SyncRoot; }
      }

      internal override int this[int i]
      {
        get { return m_collection[i]; }
        set { throw new NotSupportedException( "This is a Read Only Collection and can not be modified" ); }
      }

      internal override int Add( int x )
      {
        throw new NotSupportedException( "This is a Read Only Collection and can not be modified" );
      }

      public override void Clear()
      {
        throw new NotSupportedException( "This is a Read Only Collection and can not be modified" );
      }

      internal override bool Contains( int x )
      {
        return m_collection.Contains( x );
      }

      internal override int IndexOf( int x )
      {
        return m_collection.IndexOf( x );
      }

      internal override void Insert( int pos, int x )
      {
        throw new NotSupportedException( "This is a Read Only Collection and can not be modified" );
      }

      internal override void Remove( int x )
      {
        throw new NotSupportedException( "This is a Read Only Collection and can not be modified" );
      }

      internal override void RemoveAt( int pos )
      {
        throw new NotSupportedException( "This is a Read Only Collection and can not be modified" );
      }

      public override bool IsFixedSize
      {
        get { return true; }
      }

      public override bool IsReadOnly
      {
        get { return true; }
      }

      /// <summary>
      /// Returns the wrapped list's enumerator, so a write made through the wrapped list still
      /// stops an iteration begun here.
      /// </summary>
      internal override IIntListEnumerator GetEnumerator()
      {
        return m_collection.GetEnumerator();
      }

      internal override int Capacity
      {
        get { return m_collection.Capacity; }
        set { throw new NotSupportedException( "This is a Read Only Collection and can not be modified" ); }
      }

      internal override int AddRange( IntList x )
      {
        throw new NotSupportedException( "This is a Read Only Collection and can not be modified" );
      }

      internal override int AddRange( int[] x )
      {
        throw new NotSupportedException( "This is a Read Only Collection and can not be modified" );
      }

      private IntList m_collection;
    }
    #endregion // class ReadOnlyIntList
  }

}
