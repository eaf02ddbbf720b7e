namespace CenterSpace.NMath.Core {

   /// <summary>
   /// Format exception.
   /// </summary>
   /// <exclude/>
   public class NMathFormatException : NMathException {

      /// <exclude/>
      public NMathFormatException() {}

      /// <exclude/>
      public NMathFormatException( string s ) : base( s ) {}

      /// <exclude/>
      public NMathFormatException( string s, System.Exception e )
        : base( s, e ) {
      }
   }

   /// <summary>
   /// Thrown when trying to modify bin boundaries in an inappropriate fashion.
   /// </summary>
   /// <exclude/>
   public class InvalidBinBdryException : NMathException {

      /// <exclude/>
      public InvalidBinBdryException() {}

      /// <exclude/>
      public InvalidBinBdryException( string s ) : base( s ) {}

      /// <exclude/>
      public InvalidBinBdryException( string s, System.Exception e )
        : base( s, e ) {
      }

   }
}
