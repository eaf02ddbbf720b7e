using System;
namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// Specifies how the data in a matrix is stored in memory.
  /// </summary>
  /// <seealso cref="NMatrix"/>								  
  public enum StorageType 
  {
    /// <summary>
    /// Specifies that matrix is stored in column-major order.
    /// </summary>
    ColumnMajor,
    /// <summary>
    /// Specifies that matrix is stored in row-major order.
    /// </summary>
    RowMajor
  };
}
