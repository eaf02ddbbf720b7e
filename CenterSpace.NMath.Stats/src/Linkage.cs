/*
 * Supplies the Lance and Williams update coefficients for hierarchical clustering as
 * interchangeable functions. Each method plugs its coefficients A, B, C and D into A*Drp + B*Drq +
 * C*Dpq + D*|Drp - Drq|, or takes a size-weighted mean, and the static Function fields expose
 * every method through one delegate signature so a caller can pick a linkage without branching.
 */
using System;

namespace CenterSpace.NMath.Stats
{

/// <summary>
/// Generalizes definitions of group linkage from the
/// Lance and Williams family of agglomerative clustering techniques.
/// </summary>
public class Linkage
{
   public Linkage()
   {
   }

   /// <summary>
   /// Size arguments that a linkage ignores are still passed; only WardLinkage reads Nr.
   /// </summary>
   public delegate double Function( double Drp, double Drq, double Dpq, double Nr, double Np, double Nq );

   public static Function SingleFunction = new Function(SingleLinkage);
   public static Function CompleteFunction = new Function(CompleteLinkage);
   public static Function UnweightedAverageFunction = new Function(UnweightedAverageLinkage);
   public static Function WeightedAverageFunction = new Function(WeightedAverageLinkage);
   public static Function MedianFunction = new Function(MedianLinkage);
   public static Function CentroidFunction = new Function(CentroidLinkage);
   public static Function WardFunction = new Function(WardLinkage);



   /// <summary>
   /// The result is the smaller of Drp and Drq: for 2 and 5, 1 + 2.5 - 1.5 = 2. CompleteLinkage
   /// flips the sign of D and gives the larger value, 5.
   /// </summary>
   public static double SingleLinkage( double Drp, double Drq, double Dpq, double Nr, double Np, double Nq )
   {
      double A =  0.5,  B =  0.5,  C =  0.0,  D =  -0.5;  

      return A*Drp + B*Drq + C*Dpq + D*Math.Abs(Drp - Drq);
   }



   public static double CompleteLinkage( double Drp, double Drq, double Dpq, double Nr, double Np, double Nq )
   {
      double A =  0.5,  B =  0.5,  C =  0.0,  D =  0.5; 

      return A*Drp + B*Drq + C*Dpq + D*Math.Abs(Drp - Drq);
   }



   /// <summary>
   /// Weights each distance by size: Np = 1 and Nq = 3 with distances 2 and 6 give (2 + 18)/4 = 5.
   /// </summary>
   public static double UnweightedAverageLinkage( double Drp, double Drq, double Dpq, double Nr, double Np, double Nq )
   {
      return (Np*Drp + Nq*Drq)/(Np+Nq);
   }




   public static double WeightedAverageLinkage( double Drp, double Drq, double Dpq, double Nr, double Np, double Nq )
   {
      // p and q weigh the same whatever their sizes.
      double A =  0.5,  B =  0.5,  C =  0.0,  D =  0.0; 

      return A*Drp + B*Drq + C*Dpq + D*Math.Abs(Drp - Drq);
   }



   public static double CentroidLinkage( double Drp, double Drq, double Dpq, double Nr, double Np, double Nq )
   {
      double A =  Np/(Np+Nq),  B =  Nq/(Np+Nq),  C =  -(Np*Nq)/Math.Pow(Np+Nq,2),  D =  0.0;  

      return A*Drp + B*Drq + C*Dpq + D*Math.Abs(Drp - Drq);
   }



   public static double MedianLinkage( double Drp, double Drq, double Dpq, double Nr, double Np, double Nq )
   {
      double A =  0.5,  B =  0.5,  C =  -0.25,  D =  0.0;  

      return A*Drp + B*Drq + C*Dpq + D*Math.Abs(Drp - Drq);
   }



   public static double WardLinkage( double Drp, double Drq, double Dpq, double Nr, double Np, double Nq )
   {
      double A =  (Nr+Np)/(Nr+Np+Nq),  B =  (Nr+Nq)/(Nr+Np+Nq),  C =  -Nr/(Nr+Np+Nq),  D =  0.0; 

      return A*Drp + B*Drq + C*Dpq + D*Math.Abs(Drp - Drq);
   }
}
}
