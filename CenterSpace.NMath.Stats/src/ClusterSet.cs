using System;
using System.Collections;
using System.Text;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// The cluster membership for a cluster analysis.
  /// </summary>
  [Serializable]
    public class ClusterSet : IEnumerable, ICloneable
  {
    #region Fields
    // Cluster each obs belongs to
    private int[] clusters_;
    // Number of clusters
    private int numClusters_;
    #endregion //Fields

    #region Constructors
    // Construction is delegated back to the ClusterAnalysis instance
    internal ClusterSet( int[] clusters )
    {
      // The array is kept by reference, so later changes by the caller also change this set, while
      // numClusters_ is not recomputed.
      clusters_ = clusters;
      Update();
    }
    private ClusterSet() { }
    #endregion //Constructors

    #region Properties
    /// <summary>
    /// The cluster membership.  Zero based indices.
    /// </summary>
    public int[] Clusters
    {
      get { return clusters_; }
    }

    /// <summary>
    /// The number of observations in the cluster.
    /// </summary>
    public int N
    {
      get { return clusters_.Length; }
    }

    /// <summary>
    /// The number of clusters.
    /// </summary>
    public int NumberOfClusters
    {
      get { return numClusters_; }
    }

    /// <summary>
    /// Indexer.
    /// </summary>
    public int this[int index]
    {
      get
      {
        // The explicit check gives a message that includes the offending index.
        if( index < 0 || index >= clusters_.Length )
        {
          string msg = string.Format("index {0} is out of bounds.", index);
          throw new IndexOutOfRangeException(msg);
        }
        return clusters_[index];
      }
    }
    #endregion // Properties

    #region ICloneable members
    /// <summary>
    /// Creates a shallow copy, that is, the properties are copied with no clones 
    /// being created. Currently this is a deep copy because the only properties 
    /// are values, but if the implementation changes there could be references 
    /// that are copied during the creation of the clone.
    /// </summary>
    /// <returns>A shallow copy.</returns>
    public object Clone()
    {
      ClusterSet clusterSet = new ClusterSet();
      // A set made by the private constructor has a null array, and its clone keeps it null with
      // zero clusters.
      if( clusters_ != null )
      {
        clusterSet.clusters_ = new int[clusters_.Length];
        Array.Copy( clusters_, clusterSet.clusters_, clusters_.Length );
       
        clusterSet.numClusters_ = numClusters_;
      }
      return clusterSet;
    }
    #endregion // ICloneable members

    #region Object overrides

    /// <summary>
    /// Determines whether two ClusterSets are equal by comparing their actual 
    /// clusters. Note that it's possible that two cluster sets consist of 
    /// different groupings of observations--but with the same overall distances.
    /// This would be considered the 'same' by this method, but is a real possibility
    /// if certain clustering methods are used.
    /// </summary> 
    /// <param name="o">The object to compare.</param>
    /// <returns><c>true</c> if the clusters are equal, otherwise <c>false</c>.
    /// </returns>
    public override bool Equals( object o )
    {
      if ( o == null || o.GetType() != GetType() )
        return false;
      ClusterSet clustSet = (ClusterSet)o;
      // Accessing N on this instance would throw when clusters_ is null, so the length is read
      // directly.
      if( clustSet.N != clusters_.Length )
        return false;
      for( int i = 0; i < clustSet.N; ++i )
        if( this[i] != clustSet[i] )
          return false;
      return true;
    }

    /// <summary>
    /// An enumerator over the clusters.
    /// </summary>
    /// <returns>An enumerator over the clusters.</returns>
    public IEnumerator GetEnumerator()
    {
      return clusters_.GetEnumerator();
    }
        

    /// <summary>
    /// A hash code based on the XOR of all cluster hash codes.
    /// </summary>
    /// <returns>A hash code.</returns>
    public override int GetHashCode()
    {
      // XOR ignores order, so sets holding the same labels in a different order hash alike; Equals
      // still compares position by position.
      int hashCode = 1;
      for( int i = 0; i < clusters_.Length; ++i )
        hashCode ^= this[i].GetHashCode();
      return hashCode;
    }
    #endregion // Object overrides

    #region Public methods
    /// <summary>
    /// Returns an <see cref="System.Array">Array</see> containing the indices of 
    /// the members of specified
    /// cluster. Observations are numbered sequentially from 0 through N-1,
    /// where N is the number of observations in the clusters definition.
    /// </summary>
    /// <param name="clusterNum">The  number of the cluster for which to 
    /// retrieve membership information.</param>
    /// <returns>An array of the cluster's members.
    /// </returns>
    public int[] Cluster( int clusterNum )
    {
      // Indices are added in ascending order, so the returned members are sorted; an unused
      // cluster number gives an empty array.
      ArrayList list = new ArrayList();
      for( int i = 0; i < clusters_.Length; ++i )
        if( clusters_[i] == clusterNum )
          list.Add(i);
      int[] members = new int[ list.Count ];
      for( int i = 0; i < members.Length; ++i )
        members[i] = (int)list[i];
      return members;
    }

    /// <summary>
    /// Returns a string representation of the cluster set.
    /// </summary>
    /// <returns>A string representation of the cluster set.
    /// </returns>
    public override string ToString()
    {
      StringBuilder builder = new StringBuilder();
      for( int i = 0; i < clusters_.Length; i++ )
      {
        builder.Append( clusters_[i] );
        if( i != clusters_.Length - 1 )
          builder.Append( "," );
      }
      return builder.ToString();
    }
    #endregion // Public methods

    #region Private Instance Methods
    private void Update()
    {
      int nClusters = 0;
      // Labels are assumed to be zero based and dense; the count is the largest label plus one.
      for( int i = 0; i < clusters_.Length; ++i )
        if( clusters_[i] > nClusters )
          nClusters = clusters_[i];
      // Example: labels 0, 2, 2 give three clusters even though label 1 is never used; an empty
      // array gives one.
      numClusters_ = nClusters + 1;
    }
    #endregion // Private instance methods

    #region Conversion operators
    /// <summary>
    /// Converts a ClusterSet to an int array.
    /// </summary>
    /// <param name="clusters">The ClusterSet to convert.</param>
    /// <returns>An int array denoting the clusters.</returns>
    public static implicit operator int[]( ClusterSet clusters )
    {
      // This returns the internal array itself, so writes through it change this set.
      return clusters.Clusters;
    }
    #endregion //Conversion operators

    #region Equality operators
    //----------------------------------
    // ClusterSet.op_Equality
    //----------------------------------
    /// <summary>
    /// Equality operator.
    /// </summary>
    public static bool operator == ( ClusterSet x, ClusterSet y )
    {
      // If both are null, or both are same instance, return true.
      if ( (object)x == null )
        return (object)y == null;
      return x.Equals(y);
    }

    //----------------------------------
    // ClusterSet.op_Inequality
    //----------------------------------
    /// <summary>
    /// Inequality operator.
    /// </summary>
    public static bool operator != ( ClusterSet x, ClusterSet y )
    {
      return !( x == y );
    }
    #endregion // Equality operators
  }
}
