using System;
using System.Collections;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Summary description for ClusterAnalysis.
  /// </summary>
  [Serializable]
  public class ClusterAnalysis : ICloneable
  {
    /// <summary>
    /// The defaults are static and settable, so changing them affects every later instance built
    /// without explicit functions.
    /// </summary>
    static private Distance.Function DEFAULT_DISTANCE_FUNCTION = Distance.EuclideanFunction;
    static private Linkage.Function DEFAULT_LINKAGE_FUNCTION = Linkage.SingleFunction;
    static private Distance.Function defaultDistanceFunction_ = DEFAULT_DISTANCE_FUNCTION;
    static private Linkage.Function defaultLinkageFunction_ = DEFAULT_LINKAGE_FUNCTION;

    /// <summary>The default distance function for ClusterAnalysis.</summary>
    public static Distance.Function DefaultDistanceFunction
    {
      get { return defaultDistanceFunction_; }
      set { defaultDistanceFunction_ = value; }
    }

    /// <summary>The default linkage function for ClusterAnalysis.</summary>
    public static Linkage.Function DefaultLinkageFunction
    {
      get { return defaultLinkageFunction_; }
      set { defaultLinkageFunction_ = value; }
    }

    /// <summary>Protected data member.</summary>
    protected int n_;       // number of items being clustered
    /// <summary>Protected data member.</summary>
    protected DoubleVector distances_;
    /// <summary>Protected data member.</summary>
    protected DoubleMatrix linkages_;
    /// <summary>Protected data member.</summary>
    protected DoubleVector cophenetic_;
    /// <summary>Protected data member.</summary>
    protected Distance.Function distanceFunction_;
    /// <summary>Protected data member.</summary>
    protected Linkage.Function linkageFunction_;

    ///<summary> 
    /// empty constructor so that we can have mixin like interface on
    /// references to ClusterAnalysis.
    ///</summary>
    public ClusterAnalysis()
    {
      distanceFunction_ = defaultDistanceFunction_;
      linkageFunction_ = defaultLinkageFunction_;
    }

    ///<summary> 
    /// Create a cluster analysis on an x by n DoubleMatrix.  The distance function
    /// used is set to NMath defaults.  Intended for Python integration.
    ///  
    /// See Also: The remarks for Cluster Analysis and CutTree. ()
    ///</summary>
    /// <param name="data">A DoubleMatrix dataset.</param>
    public ClusterAnalysis( DoubleMatrix data )
      : this( data, defaultDistanceFunction_, defaultLinkageFunction_ )
    {
    }

    ///<summary>
    /// Create a cluster analysis on an x by n DoubleMatrix.  The distance function
    /// used is set to specified valid function.  Intended for Python integration.
    ///  
    ///</summary>
    /// <param name="data">A DoubleMatrix dataset.</param>
    /// <param name="distanceFunction">The distance function being used</param>
    public ClusterAnalysis( DoubleMatrix data, Distance.Function distanceFunction )
      : this( data, distanceFunction, defaultLinkageFunction_ )
    {
    }

    ///<summary> 
    /// Create a cluster analysis on an x by n DoubleMatrix.  The distance function
    /// used is set to specified the specified distance function. 
    /// Intended for Python integration.
    ///  
    ///</summary>
    /// <param name="data">A DoubleMatrix dataset.</param>
    /// <param name="linkageFunction">A linkage function used</param>
    public ClusterAnalysis( DoubleMatrix data, Linkage.Function linkageFunction )
      : this( data, defaultDistanceFunction_, linkageFunction )
    {
    }

    ///<summary>
    /// Create a cluster analysis on an x by n DoubleMatrix.  The distance function
    /// used is set to specified the specified distance function 
    /// and the linkage function.
    /// Intended for Python integration.  
    ///  
    /// <para>
    /// The Linkage.Function may be one of 
    /// <list type="bullet">
    ///   <item><description><see cref="CenterSpace.NMath.Stats.Linkage.SingleFunction">Linkage.SingleFunction</see>,</description></item>
    ///   <item><description><see cref="CenterSpace.NMath.Stats.Linkage.CompleteFunction">Linkage.CompleteFunction</see>,</description></item>
    ///   <item><description><see cref="CenterSpace.NMath.Stats.Linkage.UPGMAFunction">Linkage.UPGMAFunction</see>,</description></item>
    ///   <item><description><see cref="CenterSpace.NMath.Stats.Linkage.WPGMAFunction">Linkage.WPGMAFunction</see>,</description></item>
    ///   <item><description><see cref="CenterSpace.NMath.Stats.Linkage.UPGMCFunction">Linkage.UPGMCFunction</see>,</description></item>
    ///   <item><description><see cref="CenterSpace.NMath.Stats.Linkage.WPGMCFunction">Linkage.WPGMCFunction</see>,</description></item>
    ///   <item><description><see cref="CenterSpace.NMath.Stats.Linkage.WardFunction">Linkage.WardFunction</see>, or</description></item>
    ///   <item><description>A user-defined function of the form 
    /// <c>public delegate double Linkage.Function(double dist,double distC,double joinDist,
    ///  int clustSizeA,  int clustSizeB, int clustSizeC)</c>.</description></item>
    /// </list>
    /// </para>
    ///
    /// </summary>
    /// <param name="data">A DoubleMatrix dataset.</param>
    /// <param name="distanceFunction">A distance function used.</param>
    /// <param name="linkageFunction">A linkage function used</param>
    public ClusterAnalysis( DoubleMatrix data, Distance.Function distanceFunction,
      Linkage.Function linkageFunction )
    {
      distanceFunction_ = distanceFunction;
      linkageFunction_ = linkageFunction;

      // A null matrix leaves the object empty, and n_, distances_ and linkages_ stay unset until
      // Update is called.
      if ( data != null )
      {
        this.ComputeValues( data );
      }
    }

    /// <summary>
    /// Constructor of cluster analysis.
    /// </summary>
    /// <param name="data">An x by n DataFrame dataset.</param>
    /// <remarks>
    /// Since cluster analysis requires numerical data, the constructor
    /// provides a wrapper that creates a new DoubleMatrix from DataFrame.
    /// The wrapper might throws an exception if an element of the DataFrame
    /// object can not be converting using System.Double.Parse().
    /// </remarks>
    public ClusterAnalysis( DataFrame data )
      : this( data.ToDoubleMatrix(), defaultDistanceFunction_, defaultLinkageFunction_ )
    {
    }

    ///<summary> 
    /// Create a cluster analysis on an x by n DataFrame.  The distance function
    /// used is set to specified valid distance function.  Intended for Python
    /// integration.
    /// 
    ///</summary>
    public ClusterAnalysis( DataFrame data, Distance.Function distanceFunction )
      : this( data.ToDoubleMatrix(), distanceFunction, defaultLinkageFunction_ )
    {
    }

    ///<summary> 
    /// Create a cluster analysis on an x by n DataFrame.  The distance function
    /// used is set to specified the specified linkage function.
    /// Intended for Python integration.
    /// 
    ///</summary>
    /// /// <param name="data">A DataFrame dataset.</param>
    /// <param name="linkageFunction">A linkage function used</param>
    public ClusterAnalysis( DataFrame data, Linkage.Function linkageFunction )
      : this( data.ToDoubleMatrix(), defaultDistanceFunction_, linkageFunction )
    {
    }

    ///<summary> 
    /// Create a cluster analysis on an x by n DoubleMatrix.  The distance function
    /// used is set to specified the specified distance function.
    /// Intended for Python integration.
    /// 
    ///</summary>
    /// /// <param name="data">A DataFrame dataset.</param>
    /// <param name="distanceFunction">The distance function being used</param>
    /// <param name="linkageFunction">A linkage function used</param>
    public ClusterAnalysis( DataFrame data, Distance.Function distanceFunction,
      Linkage.Function linkageFunction )
      : this( data.ToDoubleMatrix(), distanceFunction, linkageFunction )
    {
    }

    /// <summary>
    /// Return the number of items being clustered.
    /// </summary>
    public int N
    {
      get { return n_; }
    }

    /// <summary>
    /// The distance values are stored as a row within 
    /// a DoubleVector.  Read-only.
    /// </summary>
    /// 
    public DoubleVector Distances
    {
      get { return distances_; }
    }

    /// <summary>
    /// The linkage values are stored as a row within 
    /// a DoubleMatrix.  Read-only.
    /// </summary>
    /// 
    public DoubleMatrix Linkages
    {
      get { return linkages_; }
    }

    /// <summary>
    /// The ctophebetic distances are stored as a column within 
    /// a DoubleVector.  Read-only.
    /// </summary>
    /// 
    public DoubleVector CopheneticDistances
    {
      get
      {
        // The cached distances are built lazily and in the same i<j order as Distances;
        // ComputeValues resets the cache.
        if ( linkages_ == null ) return null;
        if ( cophenetic_ == null )
        {
          cophenetic_ = new DoubleVector( distances_.Length );
          int k = 0;
          int r = 0;
          int c = 0;
          for ( int i = 0; i < n_; i++ )
          {
            for ( int j = i + 1; j < n_; j++ )
            {
              r = i;
              c = j;
              // Follows both items up the merge rows until they reach the same cluster; the height
              // of that merge is their cophenetic distance. Merged clusters are numbered n_ + row.
              for ( int l = 0; l < linkages_.Rows; l++ )
              {
                if ( linkages_[l, 0] == r || linkages_[l, 1] == r ) r = l + n_;
                if ( linkages_[l, 0] == c || linkages_[l, 1] == c ) c = l + n_;
                if ( r == c )
                {
                  cophenetic_[k++] = linkages_[l, 2];
                  break;
                }
              }
            }
          }
        }
        return cophenetic_;
      }
    }

    ///<summary> return the current distance function.</summary>
    public Distance.Function DistanceFunction
    {
      get { return distanceFunction_; }
      set { distanceFunction_ = value; }
    }

    /// <summary>
    /// The current linkage function.
    /// </summary>
    /// <value>
    /// Linkage.SingleFunction,
    /// Linkage.CompleteFunction, Linkage.UPGMAFunction, Linkage.WPGMAFunction,
    /// Linkage.UPGMCFunction, Linkage.WPGMCFunction, or Linkage.WardsFunction.
    /// </value>
    public Linkage.Function LinkageFunction
    {
      get { return linkageFunction_; }
      set { linkageFunction_ = value; }
    }


    #region ICloneable Members

    /// <summary>
    /// Create a clone
    /// </summary>
    /// <returns>
    /// A new ClusterAnalysis that is a copy of this one.
    /// </returns>
    public object Clone()
    {
      ClusterAnalysis clone = new ClusterAnalysis();
      clone.n_ = n_;
      clone.distanceFunction_ = distanceFunction_;
      clone.linkageFunction_ = linkageFunction_;
      if ( cophenetic_ != null ) clone.cophenetic_ = (DoubleVector)cophenetic_.Clone();
      if ( distances_ != null ) clone.distances_ = (DoubleVector)distances_.Clone();
      if ( linkages_ != null ) clone.linkages_ = (DoubleMatrix)linkages_.Clone();
      return clone;
    }

    #endregion


    /// <overloads>
    /// <summary>
    /// Updates the analysis with new data and, optionally, a new distance function
    /// or new linkage function.
    /// </summary>
    /// <remarks>
    /// <para><b>Convention</b></para>
    /// <para>
    /// Several of NMath's analysis classes (HypothesisTest, 
    /// ClusterAnalysis, PrincipalComponentsAnalysis and TimeSeriesAnalysis) 
    /// are "updateable" (implement the <see cref="IUpdateable"/> interface). 
    /// Updating is more efficient that constructing a new object because the 
    /// object can reuse memory that it had previously allocated.
    /// </para>
    /// </remarks>
    /// </overloads>

    /// <summary>
    /// Updates the analysis with new data.
    /// </summary>
    /// <param name="data">A new DoubleMatrix.</param>
    /// <remarks>
    /// <para>
    /// Updating is more efficient than constructing a new object because the 
    /// object can reuse memory that it had previously allocated.
    /// </para>
    /// </remarks>
    public void Update( DoubleMatrix data )
    {
      ComputeValues( data );
    }

    /// <summary>
    /// Updates the analysis with new data and a new distance function.
    /// </summary>
    /// <param name="data">A new DoubleMatrix.</param>
    /// <param name="distance">
    ///  A distance function to use.
    /// </param>
    /// <remarks>
    /// <para>
    /// Updating is more efficient than constructing a new object because the 
    /// object can reuse memory that it had previously allocated.
    /// </para>
    /// </remarks>
    public void Update( DoubleMatrix data, Distance.Function distance )
    {
      DistanceFunction = distance;
      ComputeValues( data );
    }

    /// <summary>
    /// Updates the analysis with new data and a new linkage function.
    /// </summary>
    /// <param name="data">A new DoubleMatrix.</param>
    /// <param name="linkage">
    /// A function that determines how the distance between
    /// two clusters is to be computed when the two clusters join.  See 
    /// <see cref="CenterSpace.NMath.Stats.Linkage "/>.
    /// </param>    
    /// <remarks>
    /// <para>
    /// Updating is more efficient than constructing a new object because the 
    /// object can reuse memory that it had previously allocated.
    /// </para>
    /// </remarks>
    public void Update( DoubleMatrix data, Linkage.Function linkage )
    {
      LinkageFunction = linkage;
      ComputeValues( data );
    }

    /// <summary>
    /// Updates the analysis with new data, a new distance function and
    /// a new linkage function.
    /// </summary>
    /// <param name="data">A new DoubleMatrix.</param>
    /// <param name="distance">
    /// A distance function determine how the distance between an item
    /// and the joint cluster of two items is computed.  See 
    /// <see cref="CenterSpace.NMath.Stats.Distance "/>.
    /// </param>
    /// <param name="linkage">
    /// A function that determines how the distance between
    /// two clusters is to be computed when the two clusters join.  See 
    /// <see cref="CenterSpace.NMath.Stats.Linkage "/>.
    /// </param>
    /// <remarks>
    /// <para>
    /// Updating is more efficient than constructing a new object because the 
    /// object can reuse memory that it had previously allocated.
    /// </para>
    /// </remarks>
    public void Update( DoubleMatrix data, Distance.Function distance, Linkage.Function linkage )
    {
      DistanceFunction = distance;
      LinkageFunction = linkage;
      ComputeValues( data );
    }


    /// <summary>
    /// Updates the analysis with new data.
    /// </summary>
    /// <param name="data">A new DataFrame.</param>
    /// <remarks>
    /// <para>
    /// Updating is more efficient than constructing a new object because the 
    /// object can reuse memory that it had previously allocated.
    /// </para>
    /// </remarks>
    public void Update( DataFrame data )
    {
      ComputeValues( data.ToDoubleMatrix() );
    }

    /// <summary>
    /// Updates the analysis with new data and a new distance function.
    /// </summary>
    /// <param name="data">A new DataFrame.</param>
    /// <param name="distance">
    /// A function that determine how the distance between an item
    /// and the joint cluster of two items is computed.  See of
    /// <see cref="CenterSpace.NMath.Stats.Distance">distances supported</see>.
    /// </param>
    /// <remarks>
    /// <para>
    /// Updating is more efficient than constructing a new object because the 
    /// object can reuse memory that it had previously allocated.
    /// </para>
    /// </remarks>
    public void Update( DataFrame data, Distance.Function distance )
    {
      DistanceFunction = distance;
      ComputeValues( data.ToDoubleMatrix() );
    }

    /// <summary>
    /// Updates the analysis with new data and a new linkage function.
    /// </summary>
    /// <param name="data">A new DataFrame.</param>
    /// <param name="linkage">
    /// A function that determine how the distance between
    /// two clusters is to be computed when the two clusters join.  See of
    /// <see cref="CenterSpace.NMath.Stats.Distance">distances supported</see>.
    /// </param>
    /// <remarks>
    /// <para>
    /// Updating is more efficient than constructing a new object because the 
    /// object can reuse memory that it had previously allocated.
    /// </para>
    /// </remarks>
    public void Update( DataFrame data, Linkage.Function linkage )
    {
      LinkageFunction = linkage;
      ComputeValues( data.ToDoubleMatrix() );
    }

    /// <summary>
    /// Updates the analysis with new data, a new distance function and
    /// a new linkage function.
    /// </summary>
    /// <param name="data">A new DataFrame.</param>
    /// <param name="distance">
    /// A function that determine how the distance between an item
    /// and the joint cluster of two items is computed.  See of
    /// <see cref="CenterSpace.NMath.Stats.Distance">distances supported</see>.
    /// </param>
    /// <param name="linkage">
    /// A function that determine how the distance between
    /// two clusters is to be computed when the two clusters join.  See of
    /// <see cref="CenterSpace.NMath.Stats.Distance">distances supported</see>.
    /// </param>
    /// <remarks>
    /// <para>
    /// Updating is more efficient than constructing a new object because the 
    /// object can reuse memory that it had previously allocated.
    /// </para>
    /// </remarks>
    public void Update( DataFrame data, Distance.Function distance, Linkage.Function linkage )
    {
      DistanceFunction = distance;
      LinkageFunction = linkage;
      ComputeValues( data.ToDoubleMatrix() );
    }


    /// <summary> 
    /// Cut the tree at a cutoff k.  The returned cluster set contains k
    /// clusters in which all items are in a cluster with "kin".
    /// </summary>
    /// <param name="k"> How many clusters.</param>
    /// <returns>A cluster set cutting at cutoff k.</returns>
    public ClusterSet CutTree( int k )
    {
      // Keeps the first n_-k merges. Items that share a final node form a cluster, and the labels
      // are renumbered 0.. in order of first appearance.
      if ( k < 1 || k > n_ ) throw new InvalidArgumentException( "Invalid cutoff in cluster analysis." );

      int[] cutTree = new int[n_];
      if ( k == 1 )
      {
        for ( int i = 0; i < cutTree.Length; i++ )
        {
          cutTree[i] = 0;
        }
      }
      else if ( k == n_ )
      {
        for ( int i = 0; i < cutTree.Length; i++ )
        {
          cutTree[i] = i;
        }
      }
      else
      {
        int node;
        int j;
        for ( j = 0; j < cutTree.Length; j++ )
        {
          node = j;
          // use the linkages to cut the tree with cutoff = k
          for ( int i = 0; i < n_ - k; i++ )
          {
            // Merges are chronological, so once an item's node is merged, the later rows refer to
            // its new id n_+i.
            if ( linkages_[i, 0] == node || linkages_[i, 1] == node )
            {
              node = n_ + i;
            }
          }
          cutTree[j] = node;
        }

        // relabel the cutoff tree
        //
        int label = 0;
        Hashtable hash = new Hashtable();
        for ( int i = 0; i < n_; i++ )
        {
          if ( !hash.Contains( cutTree[i] ) )
          {
            hash.Add( cutTree[i], label );
            cutTree[i] = label;
            label++;
          }
          else
          {
            cutTree[i] = (int)hash[cutTree[i]];
          }
        }
      }

      return new ClusterSet( cutTree );
    }

    /// <summary> 
    /// Cut the tree at a specific height. The linkage values are stored in the column of
    /// linkage_[, 2], therefore, we simply cut the tree at a point where
    /// the linkage(i, 3) &lt;= the cutoff.
    /// </summary>
    /// <param name="height"> At what height, to cut the tree.</param>
    /// <returns>A ClusterSet based on cutting at the H-level height.</returns>
    public ClusterSet CutTree( double height )
    {
      // Just return a cluster with all values cut.
      if ( height > linkages_[n_ - 2, 2] ) return CutTree( 1 );

      int i = 0;
      for ( ; height > linkages_[i, 2]; i++ ) ;

      return CutTree( n_ - i );
    }

    protected DoubleVector GetDistances( DoubleMatrix data )
    {
      // Condensed upper triangle, row-major over i<j; n rows give n(n-1)/2 values, e.g. 4 rows
      // give 6.
      int nn = ( data.Rows - 1 ) * data.Rows / 2;
      double[] d = new double[nn];
      int k = 0;
      for ( int i = 0; i < data.Rows; i++ )
      {
        for ( int j = i + 1; j < data.Rows; j++, k++ )
        {
          d[k] = distanceFunction_( data.Row( i ), data.Row( j ) );
        }
      }
      return new DoubleVector( d );
    }

    protected DoubleMatrix GetLinkages()
    {
      // see R cluster.c function hc()
      DoubleMatrix linkages = new DoubleMatrix( n_ - 1, 3 );
      int nn = ( 2 * n_ - 1 );
      int[] inc = new int[nn]; // Number of members in the cluster i
      double[] d = new double[nn * ( nn - 1 ) / 2]; // distance values
      int k = 0;

      for ( int i = 0; i < n_; i++ )
      {
        inc[i] = 1;
        for ( int j = i + 1; j < n_; j++ )
        {
          // Re-packs the i<j distances into DataIndex order, which is column-major, e.g.
          // index(0,1)=0, index(0,2)=1, index(1,2)=2.
          d[DataIndex( i, j )] = distances_[k++];
        }
      }

      for ( int l = 0; l < linkages.Rows; l++ )
      {
        int low = 0, lowK = 0, m = n_ + l;
        double dist = double.MaxValue;
        for ( int i = 0; i < m; i++ )
        {
          if ( inc[i] != 0 )
          {
            for ( int j = i + 1; j < m; j++ )
            {
              if ( inc[j] != 0 )
              {
                double tmp = d[DataIndex( i, j )];
                // Strict comparison: ties go to the first pair found, i.e. the one with the lowest
                // i, then the lowest j.
                if ( tmp < dist )
                {
                  low = i;
                  lowK = j;
                  dist = tmp;
                }
              }
            }
          }
        }

        linkages[l, 0] = low;
        linkages[l, 1] = lowK;
        linkages[l, 2] = dist;

        for ( int i = 0; i < m; i++ )
        {
          if ( inc[i] != 0 && i != low && i != lowK )
          {
            // Lance-Williams style update: the distance from each live cluster to the new cluster
            // m is derived from its distances to the two clusters being merged.
            d[DataIndex( i, m )] = linkageFunction_( d[DataIndex( i, low )], d[DataIndex( i, lowK )],
              d[DataIndex( low, lowK )], inc[i], inc[low], inc[lowK] );
          }
        }
        inc[m] = inc[low] + inc[lowK];
        // Both merged clusters are retired after their sizes are summed into the new cluster.
        inc[low] = 0;
        inc[lowK] = 0;
      }

      return linkages;
    }

    /* d[r, c] = d[MAX(r, c), MIN(r, c)]
     * In R, this difinition is given by 
     * r <= c means index(r, c) = r + (n-2)(n-1)/2 - (n-1-c)(n-c)/2 = r + (2*n-c)(c-1)/2       
     */
    private int DataIndex( int r, int c )
    {
      // Symmetric lookup into packed storage; the diagonal r = c also gets an index, which
      // overlaps the next column's first entry.
      if ( r <= c ) return c * ( c - 1 ) / 2 + r;
      else return this.DataIndex( c, r );
    }

    private void ComputeValues( DoubleMatrix data )
    {
      // Recomputes everything and drops the cophenetic cache, which would otherwise describe the
      // old data.
      n_ = data.Rows;
      distances_ = GetDistances( data );
      linkages_ = GetLinkages();
      cophenetic_ = null;
    }
  }
}
