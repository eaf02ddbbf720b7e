//
// DotNetBlas
//

using System;
using System.Runtime.InteropServices;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Kernel
{
    public class DotNetBlas
    {   
        //---------------------------------
        //
        // PInvokes for BLAS and LAPACK functions
        // 
        //---------------------------------
        
        const string NMATH_LAPACK_DLL = "nmath_lapack_ce.dll";

        // complex axpy
        [DllImport(NMATH_LAPACK_DLL,
             EntryPoint="caxpy_")]
        private static extern int caxpy(ref int n, 
                                        ref FloatComplex ca, 
                                        ref FloatComplex cx, 
                                        ref int xStride, 
                                        ref FloatComplex cy, 
                                        ref int yStride);    

        // complex copy
        [DllImport(NMATH_LAPACK_DLL,
             EntryPoint="ccopy_")]
        private static extern int ccopy(ref int n, 
                                        ref FloatComplex cx, 
                                        ref int xStride, 
                                        ref FloatComplex cy, 
                                        ref int yStride);
            

        // complex conjugated dot product
        [DllImport(NMATH_LAPACK_DLL, 
             EntryPoint="cdotc_")]
        private static extern void cdotc(ref FloatComplex ret_val, 
                                         ref int n, 
                                         ref FloatComplex cx, 
                                         ref int xStride, 
                                         ref FloatComplex cy, 
                                         ref int yStride);
    
        // complex dot product
        [DllImport(NMATH_LAPACK_DLL, 
          EntryPoint="cdotu_")]
        private static extern void cdotu(ref FloatComplex ret_val,
                                         ref int n, 
                                         ref FloatComplex cx, 
                                         ref int xStride, 
                                         ref FloatComplex cy, 
                                         ref int yStride);

        // complex matrix condition number estimate computation
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="cgecon_")]
        private static extern int cgecon(ref sbyte norm,
                                         ref int n,
                                         ref FloatComplex a,
                                         ref int lda,
                                         ref float anorm,
                                         ref float rcond,
                                         ref FloatComplex work,
                                         ref float rwork,
                                         ref int info);

        // complex least squares solution with rank estimate and pivoting
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="cgelsy_")]
        private static extern int cgelsy(ref int m, 
                                         ref int n, 
                                         ref int nrhs, 
                                         ref FloatComplex a, 
                                         ref int lda, 
                                         ref FloatComplex b, 
                                         ref int ldb, 
                                         ref int jpvt, 
                                         ref float rcond, 
                                         ref int rank, 
                                         ref FloatComplex work, 
                                         ref int lwork, 
                                         ref float rwork, 
                                         ref int info);

        // complex matrix-matrix product
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="cgemm_")]
        private static extern int cgemm(ref sbyte transa, 
                                        ref sbyte transb, 
                                        ref int m, 
                                        ref int n, 
                                        ref int k, 
                                        ref FloatComplex alpha, 
                                        ref FloatComplex a, 
                                        ref int lda, 
                                        ref FloatComplex b, 
                                        ref int ldb, 
                                        ref FloatComplex beta, 
                                        ref FloatComplex c, 
                                        ref int ldc);

        // complex matrix-vector product
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="cgemv_")]
        private static extern int cgemv(ref sbyte trans, 
                                        ref int m, 
                                        ref int n, 
                                        ref FloatComplex alpha, 
                                        ref FloatComplex a, 
                                        ref int lda, 
                                        ref FloatComplex x, 
                                        ref int xStride, 
                                        ref FloatComplex beta, 
                                        ref FloatComplex y, 
                                        ref int yStride);

        // complex matrix LU factorization
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="cgetrf_")]
        private static extern int cgetrf(ref int m, 
                                         ref int n, 
                                         ref FloatComplex a, 
                                         ref int lda, 
                                         ref int ipiv, 
                                         ref int info);

        // complex matrix inverse computation from LU factorization
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="cgetri_")]
        private static extern int cgetri(ref int n, 
                                         ref FloatComplex a, 
                                         ref int lda, 
                                         ref int ipiv, 
                                         ref FloatComplex work, 
                                         ref int lwork, 
                                         ref int info);
    
        // complex matrix LU factorization-based linear equations solver
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="cgetrs_")]
        private static extern int cgetrs(ref sbyte trans, 
                                         ref int n, 
                                         ref int nrhs, 
                                         ref FloatComplex a, 
                                         ref int lda, 
                                         ref int ipiv, 
                                         ref FloatComplex b, 
                                         ref int ldb, 
                                         ref int info);

        // complex sequential user-callable DIF method: estimates
        // condition number, computes solution of linear systems
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="clatdf_")]
        private static extern int clatdf(ref int ijob,
                                         ref int n,
                                         ref FloatComplex z,
                                         ref int ldz,
                                         ref FloatComplex rhs,
                                         ref float rdsum,
                                         ref float rdscal,
                                         ref int ipiv,
                                         ref int jpiv);

        // complex vector-scalar multiplication
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="cscal_")]
        private static extern int cscal(ref int n, 
                                        ref FloatComplex ca, 
                                        ref FloatComplex cx, 
                                        ref int xStride);
    
        // complex vector-real scalar multiplication
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="csscal_")]
        private static extern int csscal(ref int n, 
                                         ref float sa, 
                                         ref FloatComplex cx, 
                                         ref int xStride);

        // complex Sylvester equation solver
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="ctgsy2_")]
        private static extern int ctgsy2(ref sbyte trans,
                                         ref int ijob,
                                         ref int m,
                                         ref int n,
                                         ref FloatComplex a,
                                         ref int lda,
                                         ref FloatComplex b,
                                         ref int ldb,
                                         ref FloatComplex c,
                                         ref int ldc,
                                         ref FloatComplex d,
                                         ref int ldd,
                                         ref FloatComplex e,
                                         ref int lde,
                                         ref FloatComplex f,
                                         ref int ldf,
                                         ref float scale,
                                         ref float rdsum,
                                         ref float rdscal,
                                         ref int info);

        // complex triangular system solver
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="ctrsm_")]
        private static extern int ctrsm(ref sbyte side, 
                                        ref sbyte uplo, 
                                        ref sbyte transa,
                                        ref sbyte diag, 
                                        ref int m, 
                                        ref int n, 
                                        ref FloatComplex alpha,
                                        ref FloatComplex a, 
                                        ref int lda, 
                                        ref FloatComplex b, 
                                        ref int ldb);

        // real vector 1-norm
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="void_dasum_")]
        private static extern void dasum(ref double result, 
                                         ref int n, 
                                         ref double dx, 
                                         ref int xStride);
        
        // real vector-vector update
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="daxpy_")]
        private static extern int daxpy(ref int n, 
                                        ref double da, 
                                        ref double dx, 
                                        ref int xStride, 
                                        ref double dy, 
                                        ref int yStride);
    
        // real vector copy
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="dcopy_")]
        private static extern int dcopy(ref int n, 
                                        ref double dx, 
                                        ref int xStride, 
                                        ref double dy, 
                                        ref int yStride);

        // real vector-vector dot product
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="void_ddot_")]
        private static extern void ddot(ref double result, 
                                        ref int n, 
                                        ref double dx, 
                                        ref int xStride, 
                                        ref double dy, 
                                        ref int yStride);

        // real matrix condition number estimate computation
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="dgecon_")]
        private static extern int dgecon(ref sbyte norm,
                                         ref int n,
                                         ref double a,
                                         ref int lda,
                                         ref double anorm,
                                         ref double rcond,
                                         ref double work,
                                         ref int iwork,
                                         ref int info);
	
        // real minimum norm solution to least squares problem,
        // full rank
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="dgels_")]
        private static extern int dgels(ref sbyte trans, 
                                        ref int m, 
                                        ref int n,
                                        ref int nrhs, 
                                        ref double a, 
                                        ref int lda, 
                                        ref double b, 
                                        ref int ldb,
                                        ref double work, 
                                        ref int lwork, 
                                        ref int info);


        // real least squares solution, not full rank, singular 
        // value decomposiiton
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="dgelsd_")]
        private static extern int dgelsd(ref int m, 
                                         ref int n, 
                                         ref int nrhs, 
                                         ref double a, 
                                         ref int lda, 
                                         ref double b, 
                                         ref int ldb, 
                                         ref double s, 
                                         ref double rcond, 
                                         ref int rank, 
                                         ref double work, 
                                         ref int lwork, 
                                         ref int iwork, 
                                         ref int info);

        // real least squares solution, not full rank, 
        // orthogonal factorization
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="dgelss_")]
        private static extern int dgelss(ref int m, 
                                         ref int n, 
                                         ref int nrhs, 
                                         ref double a, 
                                         ref int lda, 
                                         ref double b,
                                         ref int ldb, 
                                         ref double s, 
                                         ref double rcond, 
                                         ref int rank, 
                                         ref double work, 
                                         ref int lwork, 
                                         ref int info);

        // real least squares solution with rank estimate and
        // pivoting
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="dgelsx_")]
        private static extern int dgelsx(ref int m, 
                                         ref int n, 
                                         ref int nrhs, 
                                         ref double a,
                                         ref int lda, 
                                         ref double b, 
                                         ref int ldb, 
                                         ref int jpvt, 
                                         ref double rcond,
                                         ref int rank, 
                                         ref double work, 
                                         ref int info);

        // real least squares solution with rank estimate and
        // pivoting
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="dgelsy_")]
        private static extern int dgelsy(ref int m, 
                                         ref int n, 
                                         ref int nrhs, 
                                         ref double a, 
                                         ref int lda, 
                                         ref double b, 
                                         ref int ldb, 
                                         ref int  jpvt,  
                                         ref double rcond, 
                                         ref int rank, 
                                         ref double work, 
                                         ref int lwork, 
                                         ref int info);

        // real matrix-matrix product
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="dgemm_")]
        private static extern int dgemm(ref sbyte transa, 
                                        ref sbyte transb, 
                                        ref int m, 
                                        ref int n, 
                                        ref int k, 
                                        ref double alpha,
                                        ref double a, 
                                        ref int lda, 
                                        ref double b, 
                                        ref int ldb, 
                                        ref double beta,
                                        ref double c, 
                                        ref int ldc);

        // real matrix-vector product
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="dgemv_")]
        private static extern int dgemv(ref sbyte trans, 
                                        ref int m, 
                                        ref int n, 
                                        ref double alpha, 
                                        ref double a, 
                                        ref int lda, 
                                        ref double x, 
                                        ref int xStride, 
                                        ref double beta, 
                                        ref double y, 
                                        ref int yStride);

        // real matrix first phase of QR factorization
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="dgeqrf_")]
        private static extern int dgeqrf(ref int m, 
                                         ref int n, 
                                         ref double a, 
                                         ref int lda, 
                                         ref double tau, 
                                         ref double work, 
                                         ref int lwork, 
                                         ref int info);

        // real matrix linear equations solver
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="dgesv_")]
        private static extern int dgesv(ref int n, 
                                        ref int nrhs, 
                                        ref double a, 
                                        ref int lda, 
                                        ref int ipiv, 
                                        ref double b, 
                                        ref int ldb, 
                                        ref int info);  

        // real SVD computation
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="dgesvd_")]
        private static extern int dgesvd(ref sbyte jobu, 
                                         ref sbyte jobvt, 
                                         ref int m,
                                         ref int n,
                                         ref double a, 
                                         ref int lda, 
                                         ref double s, 
                                         ref double u, 
                                         ref int ldu,
                                         ref double vt,  
                                         ref int ldvt, 
                                         ref double work,
                                         ref int lwork, 
                                         ref int info);
        
        // real linear equations solution, expert system
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="dgesvx_")]
        private static extern int dgesvx(ref sbyte fact, 
                                         ref sbyte trans, 
                                         ref int n, 
                                         ref int nrhs, 
                                         ref double a, 
                                         ref int lda, 
                                         ref double af, 
                                         ref int ldaf, 
                                         ref int ipiv, 
                                         ref sbyte equed, 
                                         ref double r__, 
                                         ref double c__, 
                                         ref double b, 
                                         ref int ldb, 
                                         ref double x, 
                                         ref int ldx, 
                                         ref double rcond,
                                         ref double ferr, 
                                         ref double berr, 
                                         ref double work, 
                                         ref int iwork,
                                         ref int info);

        // real matrix LU factorization
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="dgetrf_")]
        private static extern int dgetrf(ref int m, 
                                         ref int n, 
                                         ref double a, 
                                         ref int lda, 
                                         ref int ipiv, 
                                         ref int info);
    
        // real matrix inverse computation from LU 
        // factorization
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="dgetri_")]
        private static extern int dgetri(ref int n, 
                                         ref double a, 
                                         ref int lda, 
                                         ref int ipiv, 
                                         ref double work, 
                                         ref int lwork, 
                                         ref int info);

        // real matrix LU factorization-based linear equations
        // solver
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="dgetrs_")]
        private static extern int dgetrs(ref sbyte trans, 
                                         ref int n, 
                                         ref int nrhs, 
                                         ref double a, 
                                         ref int lda, 
                                         ref int ipiv, 
                                         ref double b, 
                                         ref int ldb, 
                                         ref int info);

        // real triagonal linear system solver
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="dgtsv_")]
        private static extern int dgtsv(ref int n,
                                        ref int nrhs,
                                        ref double dl,
                                        ref double d,
                                        ref double du,
                                        ref double b,
                                        ref int ldb,
                                        ref int info);

        // real triagonal linear system solver, expert version
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="dgtsvx_")]
        private static extern int dgtsvx(ref sbyte fact,
                                         ref sbyte trans,
                                         ref int n,
                                         ref int nrhs,
                                         ref double dl,
                                         ref double d,
                                         ref double du,
                                         ref double dlf,
                                         ref double df,
                                         ref double duf,
                                         ref double du2,
                                         ref int ipiv,
                                         ref double b,
                                         ref int ldb,
                                         ref double x,
                                         ref int ldx,
                                         ref double rcond,
                                         ref double ferr,
                                         ref double berr,
                                         ref double work,
                                         ref int iwork,
                                         ref int info);

        // compute a matrix norm
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="void_dlange_")]
        private static extern void dlange(ref double result, 
                                          ref sbyte norm, 
                                          ref int m, 
                                          ref int n, 
                                          ref double a, 
                                          ref int lda, 
                                          ref double work);

        // real sequential user-callable DIF method: estimates
        // condition number, computes solution of linear systems
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="dlatdf_")]
        private static extern int dlatdf(ref int ijob,
                                         ref int n,
                                         ref double z,
                                         ref int ldz,
                                         ref double rhs,
                                         ref double rdsum,
                                         ref double rdscal,
                                         ref int ipiv,
                                         ref int jpiv);

        // real vector 2-norm, Euclidean length
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="void_dnrm2_")]
        private static extern void dnrm2(ref double result, 
                                         ref int n, 
                                         ref double x, 
                                         ref int xStride);

        
        // multiplication of a matrix by elementary reflections to transform to triangle
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="dormqr_")]
        private static extern int dormqr(ref sbyte side, 
                                         ref sbyte trans, 
                                         ref int m, 
                                         ref int n, 
                                         ref int k, 
                                         ref double a, 
                                         ref int lda, 
                                         ref double tau, 
                                         ref double c__, 
                                         ref int ldc, 
                                         ref double work, 
                                         ref int lwork, 
                                         ref int info);

        // real vector-scalar multiplication
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="dscal_")]
        private static extern int dscal(ref int n, 
                                        ref double da, 
                                        ref double dx, 
                                        ref int xStride);
        
        // real Sylvester equation solver
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="dtgsy2_")]
        private static extern int dtgsy2(ref sbyte trans,
                                         ref int ijob,
                                         ref int m,
                                         ref int n,
                                         ref double a,
                                         ref int lda,
                                         ref double b,
                                         ref int ldb,
                                         ref double c,
                                         ref int ldc,
                                         ref double d,
                                         ref int ldd,
                                         ref double e,
                                         ref int lde,
                                         ref double f,
                                         ref int ldf,
                                         ref double scale,
                                         ref double rdsum,
                                         ref double rdscal,
                                         ref int iwork,
                                         ref int pq,
                                         ref int info);

        // real triangular system solver
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="dtrsm_")]
        private static extern int dtrsm(ref sbyte side, 
                                        ref sbyte uplo, 
                                        ref sbyte transa,
                                        ref sbyte diag, 
                                        ref int m, 
                                        ref int n, 
                                        ref double alpha,
                                        ref double a, 
                                        ref int lda, 
                                        ref double b, 
                                        ref int ldb);

        // double complex 1-norm 
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="void_dzasum_")]
        private static extern void dzasum(ref double result, 
                                          ref int n, 
                                          ref DoubleComplex zx,
                                          ref int xStride);

        // double complex 2-norm
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="void_dznrm2_")]
        private static extern void dznrm2(ref double result, 
                                          ref int n, 
                                          ref DoubleComplex x, 
                                          ref int xStride);

        // return index of max abs value element
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="icamax_")]
        private static extern int icamax(ref int n, 
                                         ref FloatComplex cx, 
                                         ref int xStride);

        // real index of max abs value element
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="idamax_")]
        private static extern int idamax(ref int n, 
                                         ref double dx, 
                                         ref int xStride);
        // real index of max abs value element
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="isamax_")]
        private static extern int isamax(ref int n, 
                                         ref float sx, 
                                         ref int xStride);

        // index of max abs value element
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="izamax_")]
        private static extern int izamax(ref int n, 
                                         ref DoubleComplex zx, 
                                         ref int xStride);

        // real vector 1-norm
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="void_sasum_")]
        private static extern void sasum(ref double result, 
                                         ref int n, 
                                         ref float sx, 
                                         ref int xStride);

        // real vector-vector update
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="saxpy_")]
        private static extern int saxpy(ref int n, 
                                        ref float sa, 
                                        ref float sx, 
                                        ref int xStride, 
                                        ref float sy, 
                                        ref int yStride);

        // complex vector 1-norm
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="void_scasum_")]
        private static extern void scasum(ref double result, 
                                          ref int n, 
                                          ref FloatComplex cx, 
                                          ref int xStride);

        // real vector copy
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="scopy_")]
        private static extern int scopy(ref int n, 
                                        ref float sx, 
                                        ref int xStride, 
                                        ref float sy, 
                                        ref int yStride);

        // real vector-vector dot product
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="void_sdot_")]
        private static extern void sdot(ref double result, 
                                        ref int n, 
                                        ref float sx, 
                                        ref int xStride, 
                                        ref float sy, 
                                        ref int yStride);

        // real matrix condition number estimate computation
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="sgecon_")]
        private static extern int sgecon(ref sbyte norm,
                                         ref int n,
                                         ref float a,
                                         ref int lda,
                                         ref float anorm,
                                         ref float rcond,
                                         ref float work,
                                         ref int iwork,
                                         ref int info);

        // real least squares solution with rank estimate 
        // and pivoting
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="sgelsy_")]
        private static extern int sgelsy(ref int m, 
                                         ref int n, 
                                         ref int nrhs, 
                                         ref float a, 
                                         ref int lda, 
                                         ref float b, 
                                         ref int ldb, 
                                         ref int jpvt, 
                                         ref float rcond, 
                                         ref int rank, 
                                         ref float work, 
                                         ref int lwork, 
                                         ref int info);

        // real matrix-matrix product
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="sgemm_")]
        private static extern int sgemm(ref sbyte transa, 
                                        ref sbyte transb, 
                                        ref int m, 
                                        ref int n, 
                                        ref int k, 
                                        ref float alpha, 
                                        ref float a, 
                                        ref int lda, 
                                        ref float b, 
                                        ref int ldb, 
                                        ref float beta, 
                                        ref float c, 
                                        ref int ldc);

        // real matrix-vector product
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="sgemv_")]
        private static extern int sgemv(ref sbyte trans, 
                                        ref int m, 
                                        ref int n, 
                                        ref float alpha, 
                                        ref float a, 
                                        ref int lda, 
                                        ref float x, 
                                        ref int xStride, 
                                        ref float beta, 
                                        ref float y, 
                                        ref int yStride);

        // real matrix LU factorization
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="sgetrf_")]
        private static extern int sgetrf(ref int m, 
                                         ref int n, 
                                         ref float a, 
                                         ref int lda, 
                                         ref int ipiv, 
                                         ref int info);

        // real matrix inverse computation from LU factorization
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="sgetri_")]
        private static extern int sgetri(ref int n, 
                                         ref float a, 
                                         ref int lda, 
                                         ref int ipiv, 
                                         ref float work, 
                                         ref int lwork, 
                                         ref int info);

        // real matrix LU factorization-based linear equations solver
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="sgetrs_")]
        private static extern int sgetrs(ref sbyte trans, 
                                         ref int n, 
                                         ref int nrhs, 
                                         ref float a, 
                                         ref int lda, 
                                         ref int ipiv, 
                                         ref float b, 
                                         ref int ldb, 
                                         ref int info);

        // real sequential user-callable DIF method: estimates
        // condition number, computes solution of linear systems
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="slatdf_")]
        private static extern int slatdf(ref int ijob,
                                         ref int n,
                                         ref float z,
                                         ref int ldz,
                                         ref float rhs,
                                         ref float rdsum,
                                         ref float rdscal,
                                         ref int ipiv,
                                         ref int jpiv);

        // real vector-scalar multiplication
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="sscal_")]
        private static extern int sscal(ref int n, 
                                        ref float sa, 
                                        ref float sx, 
                                        ref int xStride);
        
        // real Sylvester equation solver
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="stgsy2_")]
        private static extern int stgsy2(ref sbyte trans,
                                         ref int ijob,
                                         ref int m,
                                         ref int n,
                                         ref float a,
                                         ref int lda,
                                         ref float b,
                                         ref int ldb,
                                         ref float c,
                                         ref int ldc,
                                         ref float d,
                                         ref int ldd,
                                         ref float e,
                                         ref int lde,
                                         ref float f,
                                         ref int ldf,
                                         ref float scale,
                                         ref float rdsum,
                                         ref float rdscal,
                                         ref int iwork,
                                         ref int pq,
                                         ref int info);

        // real triangular system solver
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="strsm_")]
        private static extern int strsm(ref sbyte side, 
                                        ref sbyte uplo, 
                                        ref sbyte transa,
                                        ref sbyte diag, 
                                        ref int m, 
                                        ref int n, 
                                        ref float alpha,
                                        ref float a, 
                                        ref int lda, 
                                        ref float b, 
                                        ref int ldb);

        // double complex vector vector update
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="zaxpy_")]
        private static extern int zaxpy(ref int n, 
                                        ref DoubleComplex za, 
                                        ref DoubleComplex zx, 
                                        ref int xStride, 
                                        ref DoubleComplex zy, 
                                        ref int yStride);

        // complex vector copy
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="zcopy_")]
        private static extern int zcopy(ref int n, 
                                        ref DoubleComplex zx, 
                                        ref int xStride, 
                                        ref DoubleComplex zy, 
                                        ref int yStride);

        // complex vector-vector conjugated dot product
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="zdotc_")]
        private static extern void zdotc(ref DoubleComplex ret_val, 
                                         ref int n,
                                         ref DoubleComplex zx, 
                                         ref int xStride, 
                                         ref DoubleComplex zy, 
                                         ref int yStride);

        // complex vector-vector dot product
        [DllImport(NMATH_LAPACK_DLL, 
             EntryPoint="zdotu_")]
        private static extern void zdotu(ref DoubleComplex ret_val, 
                                         ref int n, 
                                         ref DoubleComplex zx, 
                                         ref int xStride, 
                                         ref DoubleComplex zy, 
                                         ref int yStride);

        // complex vector-real scalar multiplication
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="zdscal_")]
        private static extern int zdscal(ref int n, 
                                         ref double da, 
                                         ref DoubleComplex zx, 
                                         ref int xStride);

        
        // complex matrix condition number estimate computation
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="zgecon_")]
        private static extern int zgecon(ref sbyte norm,
                                         ref int n,
                                         ref DoubleComplex a,
                                         ref int lda,
                                         ref double anorm,
                                         ref double rcond,
                                         ref DoubleComplex work,
                                         ref double rwork,
                                         ref int info);

        // complex least squares solution with rank estimate
        // and pivoting
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="zgelsy_")]
        private static extern int zgelsy(ref int m, 
                                         ref int n, 
                                         ref int nrhs, 
                                         ref DoubleComplex a, 
                                         ref int lda, 
                                         ref DoubleComplex b, 
                                         ref int ldb, 
                                         ref int jpvt, 
                                         ref double rcond, 
                                         ref int rank, 
                                         ref DoubleComplex work, 
                                         ref int lwork, 
                                         ref double rwork, 
                                         ref int info);

        // complex matrix-matrix product
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="zgemm_")]
        private static extern int zgemm(ref sbyte transa, 
                                        ref sbyte transb, 
                                        ref int m, 
                                        ref int n, 
                                        ref int k, 
                                        ref DoubleComplex alpha,
                                        ref DoubleComplex a, 
                                        ref int lda, 
                                        ref DoubleComplex b, 
                                        ref int ldb, 
                                        ref DoubleComplex beta,
                                        ref DoubleComplex c, 
                                        ref int ldc);

        // complex matrix-vector product
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="zgemv_")]
        private static extern int zgemv(ref sbyte trans, 
                                        ref int m, 
                                        ref int n, 
                                        ref DoubleComplex alpha, 
                                        ref DoubleComplex a, 
                                        ref int lda, 
                                        ref DoubleComplex x, 
                                        ref int xStride, 
                                        ref DoubleComplex beta, 
                                        ref DoubleComplex y, 
                                        ref int yStride);

        // complex matrix LU factorization
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="zgetrf_")]
        private static extern int zgetrf(ref int m, 
                                         ref int n, 
                                         ref DoubleComplex a, 
                                         ref int lda, 
                                         ref int ipiv, 
                                         ref int info);

        // complex matrix inverse computation from LU factorization
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="zgetri_")]
        private static extern int zgetri(ref int n, 
                                         ref DoubleComplex a, 
                                         ref int lda, 
                                         ref int ipiv, 
                                         ref DoubleComplex work, 
                                         ref int lwork, 
                                         ref int info);

        // complex matrix LU factorization-based linear equations solver
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="zgetrs_")]
        private static extern int zgetrs(ref sbyte trans, 
                                         ref int n, 
                                         ref int nrhs, 
                                         ref DoubleComplex a, 
                                         ref int lda, 
                                         ref int ipiv, 
                                         ref DoubleComplex b, 
                                         ref int ldb, 
                                         ref int info);

        // double complex sequential user-callable DIF method: 
        // estimates condition number, computes solution of linear
        // systems
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="zlatdf_")]
        private static extern int zlatdf(ref int ijob,
                                         ref int n,
                                         ref DoubleComplex z,
                                         ref int ldz,
                                         ref DoubleComplex rhs,
                                         ref double rdsum,
                                         ref double rdscal,
                                         ref int ipiv,
                                         ref int jpiv);

        // complex vector-scalar multiplication
        [DllImport(NMATH_LAPACK_DLL, 
              EntryPoint="zscal_")]
        private static extern int zscal(ref int n, 
                                        ref DoubleComplex za, 
                                        ref DoubleComplex zx, 
                                        ref int xStride);

        // complex Sylvester equation solver
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="ztgsy2_")]
        private static extern int ztgsy2(ref sbyte trans,
                                         ref int ijob,
                                         ref int m,
                                         ref int n,
                                         ref DoubleComplex a,
                                         ref int lda,
                                         ref DoubleComplex b,
                                         ref int ldb,
                                         ref DoubleComplex c,
                                         ref int ldc,
                                         ref DoubleComplex d,
                                         ref int ldd,
                                         ref DoubleComplex e,
                                         ref int lde,
                                         ref DoubleComplex f,
                                         ref int ldf,
                                         ref double scale,
                                         ref double rdsum,
                                         ref double rdscal,
                                         ref int info);
        
        // complex triangular system solver
        [DllImport(NMATH_LAPACK_DLL, 
                   EntryPoint="ztrsm_")]
        private static extern int ztrsm(ref sbyte side, 
                                        ref sbyte uplo, 
                                        ref sbyte transa,
                                        ref sbyte diag, 
                                        ref int m, 
                                        ref int n, 
                                        ref DoubleComplex alpha,
                                        ref DoubleComplex a, 
                                        ref int lda, 
                                        ref DoubleComplex b, 
                                        ref int ldb);

        //-------------------------------------------------
        //
        // CenterSpace.NMath managed functions.
        //
        //-------------------------------------------------
        #region Vector-vector managed routines

        #region Float Specialization

        public static void copy(int n,
                                FloatDataBlock x,
                                int xOffset,
                                int xStride,
                                FloatDataBlock y,
                                int yOffset,
                                int yStride)
        {
            // With n <= 0 nothing is done. This also keeps the code from indexing Data with an
            // offset derived from a non-positive count.
            if (n > 0)
            {
                // xOffset arrives relative to the block and is rebased onto the block's own
                // Offset, plus the shift needed for a negative stride.
                xOffset += AdjustVectorOffset( n, xStride, x.Offset );
                yOffset += AdjustVectorOffset( n, yStride, y.Offset );

                scopy( ref n,
                       ref x.Data[xOffset], 
                       ref xStride,
                       ref y.Data[yOffset], 
                       ref yStride);
            }
        }
        public static void copy(int n,
                                FloatDataBlock x,
                                int xStride,
                                FloatDataBlock y,
                                int yStride)
        {
            if (n > 0)
            {
                int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
                int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

                scopy( ref n, 
                    ref x.Data[xOffset], 
                    ref xStride,
                    ref y.Data[yOffset], 
                    ref yStride);
            }
        }

        /// <summary>
        /// Vector-vector update.
        /// </summary>
        /// <remarks>
        /// <para> Computes Y = a*X + Y, where <i>a</i> is a scalar, and <i>X</i>
        /// and <i>Y</i> are vectors.</para>
        /// </remarks>
        /// <param name="n">number of vector values</param>
        /// <param name="a">scalar coefficient</param>
        /// <param name="x">input vector</param>
        /// <param name="xStride">stride of input vector values</param>
        /// <param name="y">output vector</param>
        /// <param name="yStride">stride of output vector values</param>
        public static void axpy(int n,
                                float a,
                                FloatDataBlock x,
                                int xStride,
                                FloatDataBlock y,
                                int yStride)
        {
            // There is no n < 1 guard here, unlike the double and complex axpy, so n is passed
            // straight to saxpy.
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            saxpy(ref n, ref a, ref x.Data[xOffset], ref xStride,
                  ref y.Data[yOffset], ref yStride);
        }
        // scaling of a vector
        public static void Scale(int n, 
                                 float a, 
                                 FloatDataBlock x, 
                                 int xStride)
        {
            if (n < 1)
            {
                return;
            }
            
            int xIndex = AdjustVectorOffset(n, xStride, x.Offset);
        
            sscal(ref n, ref a, ref x.Data[ xIndex ], ref xStride);
        }
        public static float dot(int n, 
                                FloatDataBlock x,
                                int xStride,
                                FloatDataBlock y,
                                int yStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            double result = 0.0;

            sdot( ref result, ref n, 
                  ref x.Data[xOffset], ref xStride,
                  ref y.Data[yOffset], ref yStride);

            // The native wrapper returns the single-precision result through a double out
            // parameter, so it is narrowed back to float here.
            return (float) result;
        }
        // index of the max abs value element of a vector
        public static int amax(int n,
                               FloatDataBlock x,
                               int xStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );

            int index = isamax( ref n,
                                ref x.Data[ xOffset ], 
                                ref xStride );
            
            // BLAS i?amax returns a 1-based position, and 0 when n < 1. Subtracting 1 gives a
            // 0-based index, or -1 for an empty vector.
            return index - 1;
        }
        /// <summary>
        /// No BLAS i?amin is bound, so the smallest absolute value is found in managed code. Ties
        /// keep the first index, and n &lt;= 0 returns 0.
        /// </summary>
        public static int amin(int n,
                               FloatDataBlock x,
                               int xStride)
        {
            // The result of this call is discarded. The loop below indexes x through its indexer
            // from 0 with xStride.
            AdjustVectorOffset( n, xStride, x.Offset );

            // The scan starts at float.MaxValue, so every finite element replaces it on the first
            // comparison. NaN never compares smaller and is skipped.
            float min = float.MaxValue;
            float val;

            int index = 0;
            int curIndex = 0;
            for (int i = 0; i < n; i++)
            {
                val = Math.Abs(x[curIndex]);
                if (val < min)
                {
                    min = val;
                    index = i;
                }

                curIndex += xStride;
            }

            return index;
        }

        public static float asum(int n, 
                                 FloatDataBlock x,
                                 int xStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            double result = 0.0;

            sasum( ref result, 
                   ref n, 
                   ref x.Data[xOffset],
                   ref xStride);

            return (float) result;
        }
        public static void Add(int n, 
                               FloatDataBlock x,
                               int xStride,
                               FloatDataBlock y,
                               int yStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            float one = 1.0f;
            saxpy(ref n, ref one, ref x.Data[ xOffset ], ref xStride,
                  ref y.Data[ yOffset ], ref yStride);
        }
        public static void Add(int n, 
                               FloatDataBlock x,
                               int xStride,
                               FloatDataBlock y,
                               int yStride,
                               FloatDataBlock z,
                               int zStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );
            int zOffset = AdjustVectorOffset( n, zStride, z.Offset );

            float one = 1.0f;

            // y is copied into z first and then x is added to z. This ordering lets z share
            // storage with y, but not with x, unless x and z are identical.
            scopy(ref n, ref y.Data[ yOffset ], ref yStride, 
                  ref z.Data[ zOffset ], ref zStride);
                  
            saxpy(ref n, ref one, ref x.Data[ xOffset ], ref xStride,
                  ref z.Data[ zOffset ], ref zStride);
        }


        public static void Subtract(int n, 
                                    FloatDataBlock x,
                                    int xStride,
                                    FloatDataBlock y,
                                    int yStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            float negone = -1.0f;

            // The operands are swapped on purpose. daxpy-style y += a*x with a = -1 applied to (y,
            // x) leaves x = x - y, and y is unchanged.
            saxpy(ref n, ref negone, ref y.Data[ yOffset ], ref yStride,
                  ref x.Data[ xOffset ], ref xStride );
        }
        public static void Subtract(int n, 
                                    FloatDataBlock x,
                                    int xStride,
                                    FloatDataBlock y,
                                    int yStride,
                                    FloatDataBlock z,
                                    int zStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );
            int zOffset = AdjustVectorOffset( n, zStride, z.Offset );

            float negone = -1.0f;

            // x is copied into z before y is subtracted from it. z therefore must not overlap y
            // unless it is y itself.
            scopy(ref n, ref x.Data[ xOffset ], ref xStride,
                  ref z.Data[ zOffset ], ref zStride);
                  
            saxpy(ref n, ref negone, 
                  ref y.Data[ yOffset ], ref yStride,
                  ref z.Data[ zOffset ], ref zStride
                 );
        }

        public static void Negate(int n, 
                                  FloatDataBlock x,
                                  int xStride)
        {
            Multiply(n, -1.0f, x, xStride);
        }

        public static void Negate(int n, 
                                  FloatDataBlock x,
                                  int xStride,
                                  FloatDataBlock y,
                                  int yStride)
        {
            Multiply(n, -1.0f, x, xStride, y, yStride);
        }

        public static void Increment(int n, 
                                     FloatDataBlock x,
                                     int stride)
        {
            int index = 0;
            for (int i = 0; i < n; i++)
            {
                x[index]++;
                index += stride;
            }
        }

        public static void Decrement(int n, 
                                     FloatDataBlock x,
                                     int stride)
        {
            int index = 0;

            for (int i = 0; i < n; i++)
            {
                x[index]--;
                index += stride;
            }
        }
        public static void Multiply(int n, 
                                    float s,
                                    FloatDataBlock x,
                                    int xStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            sscal(ref n, ref s,
                  ref x.Data[ xOffset ], ref xStride );
        }

        public static void Multiply(int n, 
                                    float s,
                                    FloatDataBlock x,
                                    int xStride,
                                    FloatDataBlock y,
                                    int yStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            scopy(ref n, ref x.Data[ xOffset ], ref xStride,
                  ref y.Data[ yOffset ], ref yStride);
                  
            sscal(ref n, ref s,
                  ref y.Data[ yOffset ], ref yStride);
        }

        public static void Multiply(int n, 
                                    FloatDataBlock x,
                                    int xStride,
                                    FloatDataBlock y,
                                    int yStride,
                                    FloatDataBlock z,
                                    int zStride)
        {
            int xIndex = 0;
            int yIndex = 0;
            int zIndex = 0;

            for (int i = 0; i < n; i++)
            {
                z[zIndex] = x[xIndex] * y[yIndex];

                xIndex += xStride;
                yIndex += yStride;
                zIndex += zStride;
            }
        }

        public static void Divide(int n, 
                                  FloatDataBlock x,
                                  int xStride,
                                  FloatDataBlock y,
                                  int yStride)
        {
            int xIndex = 0;
            int yIndex = 0;

            for (int i = 0; i < n; i++)
            {
                x[xIndex] = x[xIndex] / y[yIndex];

                xIndex += xStride;
                yIndex += yStride;
            }
        }

        public static void Divide(int n, 
                                  FloatDataBlock x,
                                  int xStride,
                                  FloatDataBlock y,
                                  int yStride,
                                  FloatDataBlock z,
                                  int zStride)
        {
            int xIndex = 0;
            int yIndex = 0;
            int zIndex = 0;

            for (int i = 0; i < n; i++)
            {
                z[zIndex] = x[xIndex] / y[yIndex];

                xIndex += xStride;
                yIndex += yStride;
                zIndex += zStride;
            }
        }
        //-------------------------------------------------
        //
        // Specialized Math/Stat functions.
        //
        //-------------------------------------------------

        public static float Sum(int n, 
                                FloatDataBlock x, 
                                int stride)
        {
            float sum = 0.0f;
            int index = 0;
            for (int i = 0; i < n; i++)
            {
                sum += x[index];
                index += stride;
            }

            return sum;
        }


        /// <summary>
        /// y is written contiguously (index 0, 1, 2, ...) even when x is strided. y[i] holds x[0] +
        /// ... + x[i]. With n = 0, x[0] and y[0] are still touched.
        /// </summary>
        public static void CumulativeSum(int n, 
                                         FloatDataBlock x,
                                         int stride,
                                         FloatDataBlock y)
        {   
            int jj;

            int yIndex = 0;
            y[yIndex] = x[0];
            int xIndex = 0;
            for (int i = 1; i < n; i++)
            {
                xIndex += stride;
                jj = yIndex;
                yIndex++;
                y[yIndex] = x[xIndex] + y[jj];
            }
        }

        /// <summary>
        /// Forward differences: y[0] = x[0] and y[i] = x[i] - x[i-1]. Example: x = 2, 5, 9 gives y
        /// = 2, 3, 4. y is contiguous, and n = 0 still reads x[0].
        /// </summary>
        public static void Delta(int n, 
                                 FloatDataBlock x,
                                 int stride,
                                 FloatDataBlock y)
        {
            int xIndex = 0;
            y[0] = x[0];

            for (int i = 1; i < n; i++)
            {
                y[i] = x[xIndex + stride] - x[xIndex];
                xIndex += stride;
            }
        }

        /// <summary>
        /// Seeded with the first element, so n must be at least 1. Ties keep the earliest index,
        /// and a NaN seed is never replaced because every comparison with NaN is false.
        /// </summary>
        public static int MaxIndex(int n, 
                                   FloatDataBlock x, 
                                   int stride)
        {
            int index = 0;

            int curIndex = 0;
            float max = x[curIndex];

            for (int i = 1; i < n; i++)
            {
                curIndex += stride;
                if (x[curIndex] > max)
                {
                    index = i;
                    max = x[curIndex];
                }
            }

            return index;
        }

        public static float MaxValue(int n,
                                     FloatDataBlock x,
                                     int stride)
        {
            int curIndex = 0;
            float max = x[curIndex];

            for (int i = 1; i < n; i++)
            {
                curIndex += stride;
                if (x[curIndex] > max)
                {
                    max = x[curIndex];
                }
            }

            return max;
        }

        public static int MinIndex(int n, 
                                   FloatDataBlock x, 
                                   int stride)
        {
            int index = 0;
            
            int curIndex = 0;
            float min = x[curIndex];

            for (int i = 1; i < n; i++)
            {
                curIndex += stride;
                if (x[curIndex] < min)
                {
                    index = i;
                    min = x[curIndex];
                }
            }

            return index;
        }

        public static float MinValue(int n,
                                     FloatDataBlock x,
                                     int stride)
        {
            int curIndex = 0;
            float min = x[curIndex];

            for (int i = 1; i < n; i++)
            {
                curIndex += stride;
                if (x[curIndex] < min)
                {
                    min = x[curIndex];
                }
            }

            return min;
        }

        /// <summary>
        /// Here the seed is float.MinValue rather than the first element, so NaNs are skipped. The
        /// result is -1 when n is 0 or every element is NaN. An element equal to float.MinValue is
        /// never selected.
        /// </summary>
        public static int NaNMaxIndex(int n, 
                                      FloatDataBlock x, 
                                      int stride)
        {
            int index = -1;

            int curIndex = 0;
            float max = float.MinValue;

            for (int i = 0; i < n; i++)
            {
                if (!Single.IsNaN(x[curIndex]))
                {
                    if (x[curIndex] > max)
                    {
                        index = i;
                        max = x[curIndex];
                    }
                }
                curIndex += stride;
            }

            return index;
        }

        /// <summary>
        /// Seeded with x[0], which may itself be NaN. The IsNaN(max) test lets the first non-NaN
        /// value replace it. If all elements are NaN, the result is NaN.
        /// </summary>
        public static float NaNMaxValue(int n, 
                                        FloatDataBlock x, 
                                        int stride)
        {
            int curIndex = 0;
            float max = x[curIndex];

            float data;
            int i;
            for (i = 1; i < n; i++)
            {
                curIndex += stride;
                data = x[curIndex];
                if (!Single.IsNaN(data))
                {
                    if (Single.IsNaN(max) || data > max)
                    {
                        max = data;
                    }
                }
            }

            return max;
        }

        public static int NaNMinIndex(int n, 
                                      FloatDataBlock x, 
                                      int stride)
        {
            int index = -1;

            int curIndex = 0;
            float min = float.MaxValue;

            for (int i = 0; i < n; i++)
            {
                if (!Single.IsNaN(x[curIndex]))
                {
                    if (x[curIndex] < min)
                    {
                        index = i;
                        min = x[curIndex];
                    }
                }
                curIndex += stride;
            }

            return index;
        }

        public static float NaNMinValue(int n,
                                        FloatDataBlock x, 
                                        int stride)
        {
            int curIndex = 0;
            float min = x[curIndex];

            float data;
            for (int i = 1; i < n; i++)
            {
                curIndex += stride;
                data = x[curIndex];
                if (!Single.IsNaN(data))
                {
                    if (Single.IsNaN(min) || data < min)
                    {
                        min = data;
                    }
                }
            }

            return min;
        }

        public static float Product(int n,
                                    FloatDataBlock x,
                                    int stride)
        {
            int curIndex = 0;

            float product = x[curIndex];
            for (int i = 1; i < n; i++)
            {
                curIndex += stride;
                product *= x[curIndex];
            }

            return product;
        }

        /// <summary>
        /// Returns the sum of squared deviations from the mean, computed as sum(x^2) - (sum x)^2 /
        /// n and accumulated in double. Example: 1, 2, 3 gives 14 - 36/3 = 2. When n = 0 the
        /// division gives NaN.
        /// </summary>
        public static float SumOfSquares(int n,
                                         FloatDataBlock x,
                                         int stride)
        {
            double sum = 0.0;
            double sum2 = 0.0;
            int curIndex = 0;
            float data;
            for (int i = 0; i < n; i++)
            {
                data = x[curIndex];
                sum2 += data;
                sum += (data * data);

                curIndex += stride;
            }

            return (float)(sum - (sum2 * sum2 / n));
        }

        public static float Variance(int n,
                                     FloatDataBlock x,
                                     int stride)
        {   
            // This is the population variance, dividing by n rather than n - 1. Example: 1, 2, 3
            // gives 2/3.
            return SumOfSquares(n, x, stride) / n;
        }

        /// <summary>
        /// Despite the name, this counts the non-NaN elements. The loop visits the first n strided
        /// positions, as the double version does.
        /// </summary>
        public static int NaNCount(int n,
                                   FloatDataBlock x,
                                   int stride)
        {
            int nanCount = 0;
            // i is used directly as an index with no block offset, so the walk covers 0, stride,
            // 2*stride, ... for n positions.
            for (int i = 0, count = 0; count < n; i += stride, count++)
            {
                if (!Single.IsNaN(x[i]))
                {
                    nanCount++;
                }
            }

            return nanCount;
        }

        public static float NaNSum(int n,
                                   FloatDataBlock x,
                                   int stride)
        {
            float sum = 0.0f;

            for (int i = 0, count = 0; count < n; i += stride, count++)
            {
                if (!float.IsNaN(x[i]))
                {
                    sum += x[i];
                }
            }

            return sum;
        }

                
        public static float NaNMean(int n,
                                    FloatDataBlock x,
                                    int stride)
        {
            float sum = 0.0f;
            int nanCount = 0;

            for (int i = 0, count = 0; count < n; i += stride, count++)
            {
                if (!Single.IsNaN(x[i]))
                {
                    sum += x[i];
                    nanCount++;
                }
            }


            // The divisor is the number of non-NaN elements. If every element is NaN it is 0, and
            // 0f/0 gives NaN.
            return sum / nanCount;
        }

        public static float NaNSumOfSquares(int n,
                                            FloatDataBlock x,
                                            int stride)
        {
            double sum = 0.0;
            double sum2 = 0.0;

            int nanCount = 0;

            int curIndex = 0;
            float data;
            for (int i = 0; i < n; i++)
            {
                data = x[curIndex];
                if (!Single.IsNaN(data))
                {
                    sum2 += data;
                    sum += (data * data);
                    nanCount++;
                }

                curIndex += stride;
            }

            // The result is sum(x^2) - (sum x)^2 / count over the non-NaN elements only, with n
            // still bounding the walk.
            return (float)(sum - (sum2 * sum2 / nanCount));
        }

        /// <summary>
        /// Two-pass variance over the non-NaN elements: the mean is taken first, then squared
        /// deviations are summed, and the total is divided by the non-NaN count (population form).
        /// </summary>
        public static float NaNVariance(int n,
                                        FloatDataBlock x,
                                        int stride)
        {
            float mean = NaNMean(n, x, stride);

            float sumOfSq = 0.0f;
            float temp = 0.0f;
            int nanCount = 0;
            int curIndex = 0;
            float data;

            for (int i = 0; i < n; i++)
            {
                data = x[curIndex];

                if (!Single.IsNaN(data))
                {
                    temp = x[curIndex] - mean;
                    sumOfSq += (temp * temp);
                    nanCount++;
                }

                curIndex += stride;
            }

            return sumOfSq / nanCount;
        }

        #endregion

        #region Double Specialization

        public static void copy(int n,
                                DoubleDataBlock x,
                                int xOffset,
                                int xStride,
                                DoubleDataBlock y,
                                int yOffset,
                                int yStride)
        {
            if (n > 0)
            {
                xOffset += AdjustVectorOffset( n, xStride, x.Offset );
                yOffset += AdjustVectorOffset( n, yStride, y.Offset );

                dcopy( ref n,
                       ref x.Data[xOffset], 
                       ref xStride,
                       ref y.Data[yOffset], 
                       ref yStride);
            }
        }

        public static void copy(int n,
                                DoubleDataBlock x,
                                int xStride,
                                DoubleDataBlock y,
                                int yStride)
        {
            if (n > 0)
            {
                int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
                int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

                dcopy( ref n, 
                       ref x.Data[xOffset], 
                       ref xStride,
                       ref y.Data[yOffset], 
                       ref yStride);
            }
        }

        /// <summary>
        /// Vector-vector update.
        /// </summary>
        /// <remarks>
        /// <para> Computes Y = a*X + Y, where <i>a</i> is a scalar, and <i>X</i>
        /// and <i>Y</i> are vectors.</para>
        /// </remarks>
        /// <param name="n">number of vector values</param>
        /// <param name="a">scalar coefficient</param>
        /// <param name="x">input vector</param>
        /// <param name="xStride">stride of input vector values</param>
        /// <param name="y">output vector</param>
        /// <param name="yStride">stride of output vector values</param>
        public static void axpy(int n,
                                double a,
                                DoubleDataBlock x,
                                int xStride,
                                DoubleDataBlock y,
                                int yStride)
        {
            // Returns early for n < 1, so Data is never indexed with a meaningless offset.
            if (n < 1)
            {
                return;
            }

            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            daxpy(ref n,
                  ref a, 
                  ref x.Data[xOffset], 
                  ref xStride,
                  ref y.Data[yOffset], 
                  ref yStride);
        }
        // scaling of a vector
        public static void Scale(int n, 
                                 double a, 
                                 DoubleDataBlock x, 
                                 int xStride)
        {
            if (n < 1)
            {
                return;
            }
            
            int xIndex = AdjustVectorOffset(n, xStride, x.Offset);
        
            dscal(ref n, 
                  ref a, 
                  ref x.Data[ xIndex ], 
                  ref xStride  
                  );
        }
        // vector-vector dot product
        public static double dot(int n, 
                                 DoubleDataBlock x,
                                 int xStride,
                                 DoubleDataBlock y,
                                 int yStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            double result = 0.0;

            ddot( ref result, ref n, 
                  ref x.Data[xOffset], ref xStride,
                  ref y.Data[yOffset], ref yStride);

            return result;
        }

        public static int amax(int n,
                               DoubleDataBlock x,
                               int xStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );

            int index = idamax( ref n,
                                ref x.Data[ xOffset ], 
                                ref xStride );
            
            return index - 1;
        }

        /// <summary>
        /// Overload for a plain contiguous array starting at index 0. x[0] is referenced, so an
        /// empty array throws even when n = 0.
        /// </summary>
        public static int amax(int n, 
                               double[] x)
        {
            int inc=1;
            int index = idamax(ref n, ref x[0], ref inc);
            return index - 1;
        }

        public static int amin(int n,
                               DoubleDataBlock x,
                               int xStride)
        {
            AdjustVectorOffset( n, xStride, x.Offset );

            double min = double.MaxValue;
            double val;

            int index = 0;
            int curIndex = 0;
            double datum;
            for (int i = 0; i < n; i++)
            {
                datum = x[curIndex];
                // The absolute value is taken by hand. -0.0 is not < 0.0, so it stays as it is and
                // still compares equal to 0.
                val = (datum < 0.0) ? -datum : datum;

                if (val < min)
                {
                    min = val;
                    index = i;
                }

                curIndex += xStride;
            }

            return index;
        }        

        /// <summary>
        /// Managed absolute-minimum search over a contiguous array, returning a 0-based index. Ties
        /// keep the first index.
        /// </summary>
        public static int amin(int n, 
                               double[] x)
        {
            double min = double.MaxValue;
            double val;

            int index = 0;
            double datum;
            for (int i = 0; i < n; i++)
            {
                datum = x[i];
                val = (datum < 0.0) ? -datum : datum;

                if (val < min)
                {
                    min = val;
                    index = i;
                }
            }

            return index;
        } 

        public static double asum(int n, 
                                  DoubleDataBlock x,
                                  int xStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            double result = 0.0;

            dasum( ref result, 
                   ref n, 
                   ref x.Data[xOffset],
                   ref xStride);

            return result;
        }

        public static double asum(int n, double[] x)
        {
            int inc=1;
            double result = 0.0;

            dasum(ref result,
                  ref n,
                  ref x[0],
                  ref inc);
            return result;

        }
        
        public static double nrm2(int n, double[] x)
        {
            int inc=1;
            double result = 0.0;

            dnrm2(ref result,
                  ref n,
                  ref x[0],
                  ref inc);
            return result;

        }
        
        // performs the operation Y = X + Y
        public static void Add(int n, 
                               DoubleDataBlock x,
                               int xStride,
                               DoubleDataBlock y,
                               int yStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            double one = 1.0;
            daxpy(ref n, ref one, ref x.Data[ xOffset ], ref xStride,
                  ref y.Data[ yOffset ], ref yStride);
        }
        // performs the operation Z = X + Y   
        public static void Add(int n, 
                               DoubleDataBlock x,
                               int xStride,
                               DoubleDataBlock y,
                               int yStride,
                               DoubleDataBlock z,
                               int zStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );
            int zOffset = AdjustVectorOffset( n, zStride, z.Offset );

            double one = 1.0;
            dcopy(ref n, ref y.Data[ yOffset ], ref yStride, 
                  ref z.Data[ zOffset ], ref zStride);
                  
            daxpy(ref n, ref one, ref x.Data[ xOffset ], ref xStride,
                  ref z.Data[ zOffset ], ref zStride)
                  ;
        }
    
        // performs the operation X = X - Y
        public static void Subtract(int n, 
                                    DoubleDataBlock x,
                                    int xStride,
                                    DoubleDataBlock y,
                                    int yStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            double negone = -1.0;
            daxpy(ref n, ref negone, ref y.Data[ yOffset ], ref yStride,
                  ref x.Data[ xOffset ], ref xStride );
        }
        // performs the operation Z = X - Y
        public static void Subtract(int n, 
                                    DoubleDataBlock x,
                                    int xStride,
                                    DoubleDataBlock y,
                                    int yStride,
                                    DoubleDataBlock z,
                                    int zStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );
            int zOffset = AdjustVectorOffset( n, zStride, z.Offset );

            double negone = -1.0;
            dcopy(ref n, ref x.Data[ xOffset ], ref xStride,
                  ref z.Data[ zOffset ], ref zStride);
            daxpy(ref n, ref negone, 
                  ref y.Data[ yOffset ], ref yStride,
                  ref z.Data[ zOffset ], ref zStride);
        }

        public static void Negate(int n, 
                                  DoubleDataBlock x,
                                  int xStride)
        {
            Multiply(n, -1.0, x, xStride);
        }

        public static void Negate(int n, 
                                  DoubleDataBlock x,
                                  int xStride,
                                  DoubleDataBlock y,
                                  int yStride)
        {
            Multiply(n, -1.0, x, xStride, y, yStride);
        }

        public static void Increment(int n, 
                                     DoubleDataBlock x,
                                     int stride)
        {
            int index = 0;
            for (int i = 0; i < n; i++)
            {
                x[index]++;
                index += stride;
            }
        }

        public static void Decrement(int n, 
                                     DoubleDataBlock x,
                                     int stride)
        {
            int index = 0;

            for (int i = 0; i < n; i++)
            {
                x[index]--;
                index += stride;
            }
        }
        // vectorwise element-by-element multiplication:  X = X*s
        public static void Multiply(int n, 
                                    double s,
                                    DoubleDataBlock x,
                                    int xStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            dscal(ref n, ref s, 
                  ref x.Data[xOffset], ref xStride);  
        }

        // vectorwise element-by-element multiplication:  Y = X*s
        public static void Multiply(int n, 
                                    double s,
                                    DoubleDataBlock x,
                                    int xStride,
                                    DoubleDataBlock y,
                                    int yStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            dcopy(ref n, 
                  ref x.Data[xOffset], 
                  ref xStride,
                  ref y.Data[yOffset], 
                  ref yStride);
                  
            dscal(ref n, ref s, 
                  ref y.Data[yOffset], ref yStride);   
        }

        public static void Multiply(int n, 
                                    DoubleDataBlock x,
                                    int xStride,
                                    DoubleDataBlock y,
                                    int yStride)
        {
            int xIndex = 0;
            int yIndex = 0;

            for (int i = 0; i < n; i++)
            {
                // Element-wise, in place: y[i] *= x[i].
                y[yIndex] *= x[xIndex];

                xIndex += xStride;
                yIndex += yStride;
            }
        }

        public static void Multiply(int n, 
                                    DoubleDataBlock x,
                                    int xStride,
                                    DoubleDataBlock y,
                                    int yStride,
                                    DoubleDataBlock z,
                                    int zStride)
        {
            int xIndex = 0;
            int yIndex = 0;
            int zIndex = 0;

            for (int i = 0; i < n; i++)
            {
                z[zIndex] = x[xIndex] * y[yIndex];

                xIndex += xStride;
                yIndex += yStride;
                zIndex += zStride;
            }
        }

        public static void Divide(int n, 
                                  DoubleDataBlock x,
                                  int xStride,
                                  DoubleDataBlock y,
                                  int yStride)
        {
            int xIndex = 0;
            int yIndex = 0;

            for (int i = 0; i < n; i++)
            {
                x[xIndex] /= y[yIndex];

                xIndex += xStride;
                yIndex += yStride;
            }
        }

        public static void Divide(int n, 
                                  DoubleDataBlock x,
                                  int xStride,
                                  DoubleDataBlock y,
                                  int yStride,
                                  DoubleDataBlock z,
                                  int zStride)
        {
            int xIndex = 0;
            int yIndex = 0;
            int zIndex = 0;

            for (int i = 0; i < n; i++)
            {
                z[zIndex] = x[xIndex] / y[yIndex];

                xIndex += xStride;
                yIndex += yStride;
                zIndex += zStride;
            }
        }

        //-------------------------------------------------
        //
        // Specialized Math/Stat functions.
        //
        //-------------------------------------------------

        public static double Sum(int n, 
                                 DoubleDataBlock x, 
                                 int stride)
        {
            double sum = 0.0;
            int index = 0;
            for (int i = 0; i < n; i++)
            {
                sum += x[index];
                index += stride;
            }

            return sum;
        }

        public static void CumulativeSum(int n, 
                                         DoubleDataBlock x,
                                         int stride,
                                         DoubleDataBlock y)
        {   
            int jj;

            int yIndex = 0;
            y[yIndex] = x[0];
            int xIndex = 0;
            for (int i = 1; i < n; i++)
            {
                jj = yIndex;
                yIndex++;
                xIndex += stride;
                y[yIndex] = x[xIndex] + y[jj];
            }
        }

        public static void Delta(int n, 
                                 DoubleDataBlock x,
                                 int stride,
                                 DoubleDataBlock y)
        {
            int xIndex = 0;
            y[0] = x[0];

            for (int i = 1; i < n; i++)
            {
                y[i] = x[xIndex + stride] - x[xIndex];
                xIndex += stride;
            }
        }

        public static int MaxIndex(int n, 
                                   DoubleDataBlock x, 
                                   int stride)
        {
            int index = 0;

            int curIndex = 0;
            double max = x[curIndex];

            for (int i = 1; i < n; i++)
            {
                curIndex += stride;
                if (x[curIndex] > max)
                {
                    index = i;
                    max = x[curIndex];
                }
            }

            return index;
        }
        
        public static double MaxValue(int n,
                                      DoubleDataBlock x,
                                      int stride)
        {
            int curIndex = 0;
            double max = x[curIndex];

            for (int i = 1; i < n; i++)
            {
                curIndex += stride;
                if (x[curIndex] > max)
                {
                    max = x[curIndex];
                }
            }

            return max;
        }

        public static int MinIndex(int n, 
                                   DoubleDataBlock x, 
                                   int stride)
        {
            int index = 0;
            
            int curIndex = 0;
            double min = x[curIndex];

            for (int i = 1; i < n; i++)
            {
                curIndex += stride;
                if (x[curIndex] < min)
                {
                    index = i;
                    min = x[curIndex];
                }
            }

            return index;
        }

        public static double MinValue(int n,
                                      DoubleDataBlock x,
                                      int stride)
        {
            int curIndex = 0;
            double min = x[curIndex];

            for (int i = 1; i < n; i++)
            {
                curIndex += stride;
                if (x[curIndex] < min)
                {
                    min = x[curIndex];
                }
            }

            return min;
        }

        public static int NaNMaxIndex(int n, 
                                      DoubleDataBlock x, 
                                      int stride)
        {
            int index = -1;

            int curIndex = 0;
            double max = double.MinValue;

            for (int i = 0; i < n; i++)
            {
                if (!Double.IsNaN(x[curIndex]))
                {
                    if (x[curIndex] > max)
                    {
                        index = i;
                        max = x[curIndex];
                    }
                }
                curIndex += stride;
            }

            return index;
        }

        public static double NaNMaxValue(int n, 
                                         DoubleDataBlock x, 
                                         int stride)
        {
            int curIndex = 0;
            double max = x[curIndex];

            double data;
            for (int i = 1; i < n; i++)
            {
                curIndex += stride;
                data = x[curIndex];
                if (!double.IsNaN(data))
                {
                    if (Double.IsNaN(max) || data > max)
                    {
                        max = data;
                    }
                }
            }

            return max;
        }

        public static int NaNMinIndex(int n, 
                                      DoubleDataBlock x, 
                                      int stride)
        {
            int index = -1;

            int curIndex = 0;
            double min = double.MaxValue;

            for (int i = 0; i < n; i++)
            {
                if (!Double.IsNaN(x[curIndex]))
                {
                    if (x[curIndex] < min)
                    {
                        index = i;
                        min = x[curIndex];
                    }
                }
                curIndex += stride;
            }

            return index;
        }

        public static double NaNMinValue(int n, 
                                         DoubleDataBlock x, 
                                         int stride)
        {
            int curIndex = 0;
            double min = x[curIndex];

            double data;
            for (int i = 1; i < n; i++)
            {
                curIndex += stride;
                data = x[curIndex];
                if (!Double.IsNaN(data))
                {
                    if (Double.IsNaN(min) || data < min)
                    {
                        min = data;
                    }
                }
            }

            return min;
        }

        public static double Product(int n, 
                                     DoubleDataBlock x,
                                     int stride)
        {
            int curIndex = 0;

            double product = x[curIndex];
            for (int i = 1; i < n; i++)
            {
                curIndex += stride;
                product *= x[curIndex];
            }

            return product;
        }

        public static double SumOfSquares(int n,
                                          DoubleDataBlock x,
                                          int stride)
        {
            double sum = 0.0;
            double sum2 = 0.0;
            
            int curIndex = 0;
            double data;
            for (int i = 0; i < n; i++)
            {
                data = x[curIndex];
                sum2 += data;
                sum += (data * data);

                curIndex += stride;
            }

            // Same shortcut formula as the float version, but kept in double throughout. n = 0
            // yields NaN.
            return sum - (sum2 * sum2 / n);
        }

        /// <summary>
        /// Array overload: it covers data.Length elements with unit stride.
        /// </summary>
        public static double SumOfSquares(double[] data)
        {
            int n = data.Length;
            double sum = 0.0;
            double sum2 = 0.0;
            
            double theVal;
            for (int i = 0; i < n; i++)
            {
                theVal = data[i];
                sum2 += theVal;
                sum += (theVal*theVal);

            }

            return sum - ((sum2*sum2) / n);
        }
        
        public static double Variance(int n,
                                      DoubleDataBlock x,
                                      int stride)
        {   
            return SumOfSquares(n, x, stride) / n;
        }

        /// <summary>
        /// This counts the non-NaN elements over the first n strided positions.
        /// </summary>
        public static int NaNCount(int n,
                                   DoubleDataBlock x,
                                   int stride)
        {
            int nanCount = 0;
            
            int curIndex = 0;
            for (int i = 0; i < n; i++)
            {
                if (!Double.IsNaN(x[curIndex]))
                {
                    nanCount++;
                }
                curIndex += stride;
            }

            return nanCount;
        }

        public static double NaNSum(int n,
                                    DoubleDataBlock x,
                                    int stride)
        {
            double sum = 0.0;

            int curIndex = 0;
            for (int i = 0; i < n; i++)
            {
                if (!Double.IsNaN(x[curIndex]))
                {
                    sum += x[curIndex];
                }
                curIndex += stride;
            }

            return sum;
        }

                
        public static double NaNMean(int n,
                                     DoubleDataBlock x,
                                     int stride)
        {
            double sum = 0.0;
            int nanCount = 0;
            
            int curIndex = 0;
            for (int i = 0; i < n; i++)
            {
                if (!Double.IsNaN(x[curIndex]))
                {
                    sum += x[curIndex];
                    nanCount++;
                }
                curIndex += stride;
            }


            return sum / nanCount;
        }

        public static double NaNSumOfSquares(int n,
                                             DoubleDataBlock x,
                                             int stride)
        {
            double sum = 0.0;
            double sum2 = 0.0;
            int nanCount = 0;

            int curIndex = 0;
            double data;
            for (int i = 0; i < n; i++)
            {
                data = x[curIndex];
                if (!Double.IsNaN(data))
                {
                    sum2 += data;
                    sum += (data * data);
                    nanCount++;
                }

                curIndex += stride;
            }

            // The result is kept in double precision throughout.
            return sum - (sum2 * sum2 / nanCount);
        }

        public static double NaNVariance(int n,
                                         DoubleDataBlock x,
                                         int stride)
        {
            double mean = NaNMean(n, x, stride);

            double sumOfSq = 0.0;
            double data;
            double temp = 0.0;
            int nanCount = 0;

            int curIndex = 0;
            for (int i = 0; i < n; i++)
            {
                data = x[curIndex];
                if (!Double.IsNaN(data))
                {
                    temp = data - mean;
                    sumOfSq += (temp * temp);
                    nanCount++;
                }
                curIndex += stride;
            }

            return sumOfSq / nanCount;
        }        

        #endregion

        #region Float Complex Specialization

        public static void copy(int n,
                                FloatComplexDataBlock x,
                                int xOffset,
                                int xStride,
                                FloatComplexDataBlock y,
                                int yOffset,
                                int yStride)
        {
            if (n > 0)
            {
                xOffset += AdjustVectorOffset( n, xStride, x.Offset );
                yOffset += AdjustVectorOffset( n, yStride, y.Offset );

                ccopy( ref n,
                       ref x.Data[xOffset], 
                       ref xStride,
                       ref y.Data[yOffset], 
                       ref yStride);
            }
        }

        public static void copy(int n,
                                FloatComplexDataBlock x,
                                int xStride,
                                FloatComplexDataBlock y,
                                int yStride)
        {
            if (n > 0)
            {
                int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
                int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

                ccopy( ref n,
                       ref x.Data[xOffset], 
                       ref xStride,
                       ref y.Data[yOffset], 
                       ref yStride);
            }
        }

        /// <summary>
        /// Vector-vector update.
        /// </summary>
        /// <remarks>
        /// <para> Computes Y = a*X + Y, where <i>a</i> is a scalar, and <i>X</i>
        /// and <i>Y</i> are vectors.</para>
        /// </remarks>
        /// <param name="n">number of vector values</param>
        /// <param name="a">scalar coefficient</param>
        /// <param name="x">input vector</param>
        /// <param name="xStride">stride of input vector values</param>
        /// <param name="y">output vector</param>
        /// <param name="yStride">stride of output vector values</param>
        public static void axpy(int n,
                                FloatComplex a,
                                FloatComplexDataBlock x,
                                int xStride,
                                FloatComplexDataBlock y,
                                int yStride)
        {
            if (n < 1)
            {
                return;
            }

            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            caxpy(ref n,
                  ref a, 
                  ref x.Data[xOffset], 
                  ref xStride,
                  ref y.Data[yOffset], 
                  ref yStride);
        }

        /// <summary>
        /// Scales a complex vector by a real factor through csscal, so both parts are multiplied by
        /// a.
        /// </summary>
        public static void scal(int n,
                                float a,
                                FloatComplexDataBlock x,
                                int xStride)
        {
            int xOffset = AdjustVectorOffset(n, xStride, x.Offset);

            csscal( ref n,
                  ref a, 
                  ref x.Data[xOffset], 
                  ref xStride);
        }

        /// <summary>
        /// This is the unconjugated dot product, sum x[i]*y[i].
        /// </summary>
        public static FloatComplex dot(int n, 
                                 FloatComplexDataBlock x,
                                 int xStride,
                                 FloatComplexDataBlock y,
                                 int yStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            FloatComplex result = new FloatComplex(0.0, 0.0);

            cdotu( ref result, 
                   ref n, 
                   ref x.Data[xOffset], 
                   ref xStride, 
                   ref y.Data[yOffset], 
                   ref yStride); 

            return result;
        }

        /// <summary>
        /// This conjugates the first vector: sum conj(x[i])*y[i].
        /// </summary>
        public static FloatComplex conjdot(int n, 
                                       FloatComplexDataBlock x,
                                       int xStride,
                                       FloatComplexDataBlock y,
                                       int yStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            FloatComplex result = new FloatComplex(0.0, 0.0);

            cdotc( ref result, 
                   ref n, 
                   ref x.Data[xOffset], 
                   ref xStride, 
                   ref y.Data[yOffset], 
                   ref yStride);

            return result;
        }

        public static int amax(int n,
                               FloatComplexDataBlock x,
                               int xStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );

            int index = icamax( ref n,
                                ref x.Data[ xOffset ], 
                                ref xStride );

            return index - 1;
        }

        /// <summary>
        /// Ranks elements by |Real| only; the imaginary part is ignored. This differs from icamax,
        /// which BLAS ranks by |Re| + |Im|.
        /// </summary>
        public static int amin(int n,
                               FloatComplexDataBlock x,
                               int xStride)
        {
            AdjustVectorOffset( n, xStride, x.Offset );

            float min = float.MaxValue;
            float val;

            int index = 0;
            int curIndex = 0;
            FloatComplex datum;
            for (int i = 0; i < n; i++)
            {
                datum = x[curIndex];
                val = (datum.Real < 0.0f) ? -datum.Real : datum.Real;

                if (val < min)
                {
                    min = val;
                    index = i;
                }

                curIndex += xStride;
            }

            return index;
        }

        public static float asum(int n, 
                                  FloatComplexDataBlock x,
                                  int xStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            double result = 0.0;

            scasum( ref result, 
                    ref n, 
                    ref x.Data[xOffset],
                    ref xStride);

            return (float)result;
        }

        // performs the operation Y = X + Y
        public static void Add(int n, 
                               FloatComplexDataBlock x,
                               int xStride,
                               FloatComplexDataBlock y,
                               int yStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            FloatComplex one = new FloatComplex(1.0, 0.0);
            caxpy(ref n, ref one, 
                  ref x.Data[ xOffset ], 
                  ref xStride,
                  ref y.Data[ yOffset ], 
                  ref yStride);
        }
        // performs the operation Z = X + Y   
        public static void Add(int n, 
                               FloatComplexDataBlock x,
                               int xStride,
                               FloatComplexDataBlock y,
                               int yStride,
                               FloatComplexDataBlock z,
                               int zStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );
            int zOffset = AdjustVectorOffset( n, zStride, z.Offset );

            FloatComplex one = new FloatComplex(1.0, 0.0);
            ccopy(ref n, 
                  ref y.Data[ yOffset ], 
                  ref yStride, 
                  ref z.Data[ zOffset ], 
                  ref zStride);
                  
            caxpy(ref n, 
                  ref one, 
                  ref x.Data[ xOffset ], 
                  ref xStride,
                  ref z.Data[ zOffset ], 
                  ref zStride);
        }
    
        // performs the operation X = X - Y
        public static void Subtract(int n, 
                                    FloatComplexDataBlock x,
                                    int xStride,
                                    FloatComplexDataBlock y,
                                    int yStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            FloatComplex negone = new FloatComplex(-1.0, 0.0);
            caxpy(ref n, ref negone, 
                  ref y.Data[ yOffset ], 
                  ref yStride,
                  ref x.Data[ xOffset ], 
                  ref xStride );
        }
        // performs the operation Z = X - Y
        public static void Subtract(int n, 
                                    FloatComplexDataBlock x,
                                    int xStride,
                                    FloatComplexDataBlock y,
                                    int yStride,
                                    FloatComplexDataBlock z,
                                    int zStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );
            int zOffset = AdjustVectorOffset( n, zStride, z.Offset );

            FloatComplex negone = new FloatComplex(-1.0, 0.0);
            ccopy(ref n, 
                  ref x.Data[ xOffset ], 
                  ref xStride,
                  ref z.Data[ zOffset ], 
                  ref zStride);
            caxpy(ref n, 
                  ref negone, 
                  ref y.Data[ yOffset ], 
                  ref yStride,
                  ref z.Data[ zOffset ], 
                  ref zStride
                 );
        }

        public static void Negate(int n, 
                                  FloatComplexDataBlock x,
                                  int xStride)
        {
            FloatComplex negone = new FloatComplex(-1.0, 0.0);

            Multiply(n, negone, x, xStride);
        }

        public static void Negate(int n, 
                                  FloatComplexDataBlock x,
                                  int xStride,
                                  FloatComplexDataBlock y,
                                  int yStride)
        {
            FloatComplex negone = new FloatComplex(-1.0, 0.0);

            Multiply(n, negone, x, xStride, y, yStride);
        }

        /// <summary>
        /// Complex scaling in managed code. Each product is formed in double and then stored into
        /// FloatComplex.
        /// </summary>
        public static void Multiply(int n, 
                                    FloatComplex a,
                                    FloatComplexDataBlock x,
                                    int xStride)
        {
            double real, imag;
            int curIndex = 0;
            for (int i = 0; i < n; i++)
            {
                real = x[curIndex].Real;
                imag = x[curIndex].Imag;

                x[curIndex] = new FloatComplex( 
                                    a.Real*real - a.Imag*imag,
                                    a.Real*imag + a.Imag*real);

                curIndex += xStride;
            }
        }


        // vectorwise element-by-element multiplication:  Y = a*X
        public static void Multiply(int n, 
                                    FloatComplex a,
                                    FloatComplexDataBlock x,
                                    int xStride,
                                    FloatComplexDataBlock y,
                                    int yStride)
        {
            double real, imag;
            int xIndex = 0;
            int yIndex = 0;
            for (int i = 0; i < n; i++)
            {
                real = x[xIndex].Real;
                imag = x[xIndex].Imag;

                y[yIndex] = new FloatComplex( 
                                    a.Real*real - a.Imag*imag,
                                    a.Real*imag + a.Imag*real);

                xIndex += xStride;
                yIndex += yStride;
            }
        }

        public static void Multiply(int n, 
                                    FloatComplexDataBlock x,
                                    int xStride,
                                    FloatComplexDataBlock y,
                                    int yStride)
        {
            double u,v,real,imag;
            int xIndex = 0;
            int yIndex = 0;

            for (int i = 0; i < n; i++)
            {
                u = x[xIndex].Real;
                v = x[xIndex].Imag;
                real = y[yIndex].Real;
                imag = y[yIndex].Imag;
                y[yIndex] = new FloatComplex( u*real - v*imag, 
                                       u*imag + v*real);

                xIndex += xStride;
                yIndex += yStride;
            }

        }

        public static void Multiply(int n, 
                                    FloatComplexDataBlock x,
                                    int xStride,
                                    FloatComplexDataBlock y,
                                    int yStride,
                                    FloatComplexDataBlock z,
                                    int zStride)
        {
            double u,v,real,imag;
            int xIndex = 0;
            int yIndex = 0;
            int zIndex = 0;

            for (int i = 0; i < n; i++)
            {
                u = x[xIndex].Real;
                v = x[xIndex].Imag;
                real = y[yIndex].Real;
                imag = y[yIndex].Imag;
                z[zIndex] = new FloatComplex( u*real - v*imag, 
                                              u*imag + v*real);

                xIndex += xStride;
                yIndex += yStride;
                zIndex += zStride;
            }
        }

        /// <summary>
        /// Element-wise complex division x /= y, using (u + vi)(r - si)/(r^2 + s^2). A y element
        /// equal to 0 gives infinities or NaN, with no exception.
        /// </summary>
        public static void Divide(int n, 
                                  FloatComplexDataBlock x,
                                  int xStride,
                                  FloatComplexDataBlock y,
                                  int yStride)
        {
            int xIndex = 0;
            int yIndex = 0;

            double u,v,real,imag,divisor;
            for (int i = 0; i < n; i++)
            {
                u = x[xIndex].Real;
                v = x[xIndex].Imag;
                real = y[yIndex].Real;
                imag = y[yIndex].Imag;

                divisor = real*real + imag*imag;
                x[xIndex] = new FloatComplex( (u*real + v*imag)/divisor, 
                                   (v*real - u*imag)/divisor);

                xIndex += xStride;
                yIndex += yStride;
            }
        }
        public static void Divide(int n, 
                                  FloatComplexDataBlock x,
                                  int xStride,
                                  FloatComplexDataBlock y,
                                  int yStride,
                                  FloatComplexDataBlock z,
                                  int zStride)
        {
            int xIndex = 0;
            int yIndex = 0;
            int zIndex = 0;
            double u,v,real,imag,divisor;
            for (int i = 0; i < n; i++)
            {
                u = x[xIndex].Real;
                v = x[xIndex].Imag;
                real = y[yIndex].Real;
                imag = y[yIndex].Imag;
                divisor = real*real + imag*imag;

                z[zIndex] = new FloatComplex( (u*real + v*imag)/divisor, 
                                              (v*real - u*imag)/divisor);

                xIndex += xStride;
                yIndex += yStride;
                zIndex += zStride;
            }
        }

        /// <summary>
        /// The divisor |a|^2 is the same on every pass; it is computed inside the loop but does not
        /// change.
        /// </summary>
        public static void Divide(int n, 
                                  FloatComplex a,
                                  FloatComplexDataBlock x,
                                  int xStride)
        {
            int xIndex = 0;
            
            double real,imag,divisor;
            for (int i = 0; i < n; i++)
            {
                real = x[xIndex].Real;
                imag = x[xIndex].Imag;
                divisor = a.Real*a.Real + a.Imag*a.Imag;
                
                x[xIndex] = new FloatComplex( (real*a.Real + imag*a.Imag)/divisor, 
                                   (imag*a.Real - real*a.Imag)/divisor);

                xIndex += xStride;
            }
        }

        /// <summary>
        /// Each element becomes a / x[i], not x[i] / a. Example: a = 2, x = 1 + i gives (2 - 2i)/2
        /// = 1 - i.
        /// </summary>
        public static void Divide(int n, 
                                  float a,
                                  FloatComplexDataBlock x,
                                  int xStride)
        {
            int xIndex = 0;
            
            double real,imag,divisor;
            for (int i = 0; i < n; i++)
            {
                real = x[xIndex].Real;
                imag = x[xIndex].Imag;
                divisor = real*real + imag*imag;
                
                x[xIndex] = new FloatComplex( (a*real)/divisor, 
                                              (-a*imag)/divisor);

                xIndex += xStride;
            }
        }


        //-------------------------------------------------
        //
        // Specialized Math/Stat functions.
        //
        //-------------------------------------------------

        public static void Delta(int n, 
                                 FloatComplexDataBlock x,
                                 int stride,
                                 FloatComplexDataBlock y)
        {
            int xIndex = 0;
            y[0] = x[0];

            for (int i = 1; i < n; i++)
            {
                y[i] = x[xIndex + stride] - x[xIndex];
                xIndex += stride;
            }
        }

        public static FloatComplex Sum(int n, 
                                       FloatComplexDataBlock x, 
                                       int stride)
        {
            // The sum is accumulated in double complex to limit rounding and narrowed to float
            // once at the end. This needs n >= 1, because x[0] is read unconditionally.
            DoubleComplex sum = (DoubleComplex) x[0];
            int index = 0;
            for (int i = 1; i < n; i++)
            {
                index += stride;
                sum += (DoubleComplex) x[index];
                
            }
            DoubleComplex result = sum;

            return new FloatComplex(result.Real, result.Imag);
        }

        public static FloatComplex Product(int n,
                                    FloatComplexDataBlock x,
                                    int stride)
        {
            DoubleComplex product = (DoubleComplex) x[0];
            int index = 0;
            for (int i = 1; i < n; i++)
            {
                index += stride;
                product *= (DoubleComplex) x[index];
            }
            DoubleComplex result = product;

            return new FloatComplex(result.Real, result.Imag);
        }

        /// <summary>
        /// This is the complex analogue of the real formula: data*data is the complex square, not
        /// |data|^2, so the result can have an imaginary part.
        /// </summary>
        public static FloatComplex SumOfSquares(int n,
                                         FloatComplexDataBlock x,
                                         int stride)
        {
            DoubleComplex sum = (DoubleComplex) 0.0;
            DoubleComplex sum2 = (DoubleComplex) 0.0;

            int index = 0;
            DoubleComplex data;
            for (int i = 0; i < n; i++)
            {
                data = (DoubleComplex) x[index];
                sum2 += data;
                sum += (data*data);

                index += stride;
            }

            DoubleComplex result = sum - (sum2*sum2/ (double) n);
            return new FloatComplex(result.Real, result.Imag);
        }

        public static FloatComplex Variance(int n,
                                     FloatComplexDataBlock x,
                                     int stride)
        {   
            DoubleComplex result = (DoubleComplex) SumOfSquares(n, x, stride);
            result /= (double) n;

            return new FloatComplex((float) result.Real, (float) result.Imag);
        }

        #endregion
        
        #region Complex Specialization

        public static void copy(int n,
                                DoubleComplexDataBlock x,
                                int xOffset,
                                int xStride,
                                DoubleComplexDataBlock y,
                                int yOffset,
                                int yStride)
        {
            if (n > 0)
            {
                xOffset += AdjustVectorOffset( n, xStride, x.Offset );
                yOffset += AdjustVectorOffset( n, yStride, y.Offset );

                zcopy( ref n,
                       ref x.Data[xOffset], 
                       ref xStride,
                       ref y.Data[yOffset], 
                       ref yStride);
            }
        }

        public static void copy(int n,
                                DoubleComplexDataBlock x,
                                int xStride,
                                DoubleComplexDataBlock y,
                                int yStride)
        {
            if (n > 0)
            {
                int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
                int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

                zcopy( ref n,
                       ref x.Data[xOffset], 
                       ref xStride,
                       ref y.Data[yOffset], 
                       ref yStride);
            }
        }

        /// <summary>
        /// Vector-vector update.
        /// </summary>
        /// <remarks>
        /// <para> Computes Y = a*X + Y, where <i>a</i> is a scalar, and <i>X</i>
        /// and <i>Y</i> are vectors.</para>
        /// </remarks>
        /// <param name="n">number of vector values</param>
        /// <param name="a">scalar coefficient</param>
        /// <param name="x">input vector</param>
        /// <param name="xStride">stride of input vector values</param>
        /// <param name="y">output vector</param>
        /// <param name="yStride">stride of output vector values</param>
        public static void axpy(int n,
                                DoubleComplex a,
                                DoubleComplexDataBlock x,
                                int xStride,
                                DoubleComplexDataBlock y,
                                int yStride)
        {
            if (n < 1)
            {
                return;
            }

            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            zaxpy(ref n,
                  ref a, 
                  ref x.Data[xOffset], 
                  ref xStride,
                  ref y.Data[yOffset], 
                  ref yStride);
        }

        public static void scal(int n,
                                 double a,
                                 DoubleComplexDataBlock x,
                                 int xStride)
        {
            int xOffset = AdjustVectorOffset(n, xStride, x.Offset);

            zdscal( ref n,
                  ref a, 
                  ref x.Data[xOffset], 
                  ref xStride);
        }

        public static DoubleComplex dot(int n, 
                                 DoubleComplexDataBlock x,
                                 int xStride,
                                 DoubleComplexDataBlock y,
                                 int yStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            DoubleComplex result = new DoubleComplex(0.0, 0.0);

            zdotu( ref result, 
                   ref n, 
                   ref x.Data[xOffset], 
                   ref xStride, 
                   ref y.Data[yOffset], 
                   ref yStride); 

            return result;
        }

        public static DoubleComplex conjdot(int n, 
                                       DoubleComplexDataBlock x,
                                       int xStride,
                                       DoubleComplexDataBlock y,
                                       int yStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            DoubleComplex result = new DoubleComplex(0.0, 0.0);

            zdotc( ref result, 
                   ref n, 
                   ref x.Data[xOffset], 
                   ref xStride, 
                   ref y.Data[yOffset], 
                   ref yStride);

            return result;
        }

        public static int amax(int n,
                               DoubleComplexDataBlock x,
                               int xStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );

            int index = izamax( ref n,
                                ref x.Data[ xOffset ], 
                                ref xStride );

            return index - 1;
        }
        
        /// <summary>
        /// izamax ranks elements by |Re| + |Im|. The 1-based result is shifted to 0-based, giving
        /// -1 when n &lt; 1.
        /// </summary>
        public static int amax(int n,
                               DoubleComplex[] x)
        {
            int res;
            int inc = 1;
            res = izamax( ref n, ref x[0], ref inc );
            
            return res - 1;        
        }
        
        public static int amin(int n,
                               DoubleComplexDataBlock x,
                               int xStride)
        {
            AdjustVectorOffset( n, xStride, x.Offset );

            double min = double.MaxValue;
            double val;

            int index = 0;
            int curIndex = 0;
            DoubleComplex datum;
            for (int i = 0; i < n; i++)
            {
                datum = x[curIndex];
                val = (datum.Real < 0.0) ? -datum.Real : datum.Real;

                if (val < min)
                {
                    min = val;
                    index = i;
                }

                curIndex += xStride;
            }

            return index;
        }
        
        public static int amin(int n,
                               DoubleComplex[] x)
        {
            int inc = 1;
            double min = double.MaxValue;
            double val;
            int index = 0;
            DoubleComplex datum;
            int offset = 0;
            for (int i = 0; i < n; i++)
            {
                datum = x[offset];
                val = (datum.Real < 0.0) ? -datum.Real : datum.Real;

                if (val < min)
                {
                    min = val;
                    index = i;
                }

                offset += inc;
            }

            return index;
        }
        
        public static double asum(int n, 
                                  DoubleComplexDataBlock x,
                                  int xStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            double result = 0.0;

            dzasum( ref result, 
                    ref n, 
                    ref x.Data[xOffset],
                    ref xStride);

            return result;
        }
        
        public static double asum(int n, DoubleComplex[] x)
        {
            
            int inc = 1;
            double result = 0.0;
            
            dzasum( ref result, 
                    ref n, 
                    ref x[0],
                    ref inc);
                    
             return result;           
        }
        
        public static double nrm2(int n, DoubleComplex[] x)
        {
            
            int inc = 1;
            double result = 0.0;
            
            dznrm2( ref result, 
                    ref n, 
                    ref x[0],
                    ref inc);
                    
             return result;           
        }
        
        // performs the operation Y = X + Y
        public static void Add(int n, 
                               DoubleComplexDataBlock x,
                               int xStride,
                               DoubleComplexDataBlock y,
                               int yStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            DoubleComplex one = new DoubleComplex(1.0, 0.0);
            zaxpy(ref n, ref one, 
                  ref x.Data[ xOffset ], 
                  ref xStride,
                  ref y.Data[ yOffset ], 
                  ref yStride);
        }
        // performs the operation Z = X + Y   
        public static void Add(int n, 
                               DoubleComplexDataBlock x,
                               int xStride,
                               DoubleComplexDataBlock y,
                               int yStride,
                               DoubleComplexDataBlock z,
                               int zStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );
            int zOffset = AdjustVectorOffset( n, zStride, z.Offset );

            DoubleComplex one = new DoubleComplex(1.0, 0.0);
            zcopy(ref n, 
                  ref y.Data[ yOffset ], 
                  ref yStride, 
                  ref z.Data[ zOffset ], 
                  ref zStride);
                  
            zaxpy(ref n, 
                  ref one, 
                  ref x.Data[ xOffset ], 
                  ref xStride,
                  ref z.Data[ zOffset ], 
                  ref zStride);
        }
    
        // performs the operation X = X - Y
        public static void Subtract(int n, 
                                    DoubleComplexDataBlock x,
                                    int xStride,
                                    DoubleComplexDataBlock y,
                                    int yStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );

            DoubleComplex negone = new DoubleComplex(-1.0, 0.0);
            zaxpy(ref n, ref negone, 
                  ref y.Data[ yOffset ], 
                  ref yStride,
                  ref x.Data[ xOffset ], 
                  ref xStride );
        }
        // performs the operation Z = X - Y
        public static void Subtract(int n, 
                                    DoubleComplexDataBlock x,
                                    int xStride,
                                    DoubleComplexDataBlock y,
                                    int yStride,
                                    DoubleComplexDataBlock z,
                                    int zStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            int yOffset = AdjustVectorOffset( n, yStride, y.Offset );
            int zOffset = AdjustVectorOffset( n, zStride, z.Offset );

            DoubleComplex negone = new DoubleComplex(-1.0, 0.0);
            zcopy(ref n, 
                  ref x.Data[ xOffset ], 
                  ref xStride,
                  ref z.Data[ zOffset ], 
                  ref zStride);
            zaxpy(ref n, 
                  ref negone, 
                  ref y.Data[ yOffset ], 
                  ref yStride,
                  ref z.Data[ zOffset ], 
                  ref zStride
                 );
        }

        public static void Negate(int n, 
                                  DoubleComplexDataBlock x,
                                  int xStride)
        {
            DoubleComplex negone = new DoubleComplex(-1.0, 0.0);

            Multiply(n, negone, x, xStride);
        }

        public static void Negate(int n, 
                                  DoubleComplexDataBlock x,
                                  int xStride,
                                  DoubleComplexDataBlock y,
                                  int yStride)
        {
            DoubleComplex negone = new DoubleComplex(-1.0, 0.0);

            Multiply(n, negone, x, xStride, y, yStride);
        }

        // vectorwise element-by-element multiplication:  X = a*X
        public static void Multiply(int n, 
                                    DoubleComplex a,
                                    DoubleComplexDataBlock x,
                                    int xStride)
        {
            double real, imag;
            int curIndex = 0;
            for (int i = 0; i < n; i++)
            {
                real = x[curIndex].Real;
                imag = x[curIndex].Imag;

                x[curIndex] = new DoubleComplex( 
                                    a.Real*real - a.Imag*imag,
                                    a.Real*imag + a.Imag*real);

                curIndex += xStride;
            }
        }


        // vectorwise element-by-element multiplication:  Y = a*X
        public static void Multiply(int n, 
                                    DoubleComplex a,
                                    DoubleComplexDataBlock x,
                                    int xStride,
                                    DoubleComplexDataBlock y,
                                    int yStride)
        {
            double real, imag;
            int xIndex = 0;
            int yIndex = 0;
            for (int i = 0; i < n; i++)
            {
                real = x[xIndex].Real;
                imag = x[xIndex].Imag;

                y[yIndex] = new DoubleComplex( 
                                    a.Real*real - a.Imag*imag,
                                    a.Real*imag + a.Imag*real);

                xIndex += xStride;
                yIndex += yStride;
            }
        }

        public static void Multiply(int n, 
                                    DoubleComplexDataBlock x,
                                    int xStride,
                                    DoubleComplexDataBlock y,
                                    int yStride)
        {
            double u,v,real,imag;
            int xIndex = 0;
            int yIndex = 0;

            for (int i = 0; i < n; i++)
            {
                u = x[xIndex].Real;
                v = x[xIndex].Imag;
                real = y[yIndex].Real;
                imag = y[yIndex].Imag;
                y[yIndex] = new DoubleComplex( u*real - v*imag, 
                                       u*imag + v*real);

                xIndex += xStride;
                yIndex += yStride;
            }

        }

        public static void Multiply(int n, 
                                    DoubleComplexDataBlock x,
                                    int xStride,
                                    DoubleComplexDataBlock y,
                                    int yStride,
                                    DoubleComplexDataBlock z,
                                    int zStride)
        {
            double u,v,real,imag;
            int xIndex = 0;
            int yIndex = 0;
            int zIndex = 0;

            for (int i = 0; i < n; i++)
            {
                u = x[xIndex].Real;
                v = x[xIndex].Imag;
                real = y[yIndex].Real;
                imag = y[yIndex].Imag;
                z[zIndex] = new DoubleComplex( u*real - v*imag, 
                                               u*imag + v*real);

                xIndex += xStride;
                yIndex += yStride;
                zIndex += zStride;
            }
        }

        public static void Divide(int n, 
                                  DoubleComplexDataBlock x,
                                  int xStride,
                                  DoubleComplexDataBlock y,
                                  int yStride)
        {
            int xIndex = 0;
            int yIndex = 0;

            for (int i = 0; i < n; i++)
            {
                // This relies on DoubleComplex's own division operator, while the three-argument
                // overload below writes the formula out by hand.
                x[xIndex] /= y[yIndex];

                xIndex += xStride;
                yIndex += yStride;
            }
        }
        public static void Divide(int n, 
                                  DoubleComplexDataBlock x,
                                  int xStride,
                                  DoubleComplexDataBlock y,
                                  int yStride,
                                  DoubleComplexDataBlock z,
                                  int zStride)
        {
            int xIndex = 0;
            int yIndex = 0;
            int zIndex = 0;
            double u,v,real,imag,divisor;
            for (int i = 0; i < n; i++)
            {
                u = x[xIndex].Real;
                v = x[xIndex].Imag;
                real = y[yIndex].Real;
                imag = y[yIndex].Imag;
                divisor = real*real + imag*imag;

                z[zIndex] = new DoubleComplex( (u*real + v*imag)/divisor, 
                                               (v*real - u*imag)/divisor);

                xIndex += xStride;
                yIndex += yStride;
                zIndex += zStride;
            }
        }

        public static void Divide(int n, 
                                  DoubleComplex a,
                                  DoubleComplexDataBlock x,
                                  int xStride)
        {
            int xIndex = 0;
            
            double real,imag,divisor;
            for (int i = 0; i < n; i++)
            {
                real = x[xIndex].Real;
                imag = x[xIndex].Imag;
                divisor = a.Real*a.Real + a.Imag*a.Imag;
                
                x[xIndex] = new DoubleComplex( (real*a.Real + imag*a.Imag)/divisor, 
                                               (imag*a.Real - real*a.Imag)/divisor);

                xIndex += xStride;
            }
        }

        /// <summary>
        /// Computes a / x[i] for each element, where a is real.
        /// </summary>
        public static void Divide(int n, 
                                  double a,
                                  DoubleComplexDataBlock x,
                                  int xStride)
        {
            int xIndex = 0;
            
            double real,imag,divisor;
            for (int i = 0; i < n; i++)
            {
                real = x[xIndex].Real;
                imag = x[xIndex].Imag;
                divisor = real*real + imag*imag;
                
                x[xIndex] = new DoubleComplex( (a*real)/divisor, 
                                              (-a*imag)/divisor);

                xIndex += xStride;
            }
        }


        //-------------------------------------------------
        //
        // Specialized Math/Stat functions.
        //
        //-------------------------------------------------

        public static void Delta(int n, 
                                 DoubleComplexDataBlock x,
                                 int stride,
                                 DoubleComplexDataBlock y)
        {
            int xIndex = 0;
            y[0] = x[0];

            for (int i = 1; i < n; i++)
            {
                y[i] = x[xIndex + stride] - x[xIndex];
                xIndex += stride;
            }
        }

        public static DoubleComplex Sum(int n, 
                                        DoubleComplexDataBlock x, 
                                        int stride)
        {
            DoubleComplex sum = x[0];
            int index = 0;
            for (int i = 1; i < n; i++)
            {
                index += stride;
                sum += x[index];
                
            }

            return new DoubleComplex(sum.Real, sum.Imag);
        }

        public static DoubleComplex Product(int n,
                                    DoubleComplexDataBlock x,
                                    int stride)
        {
            DoubleComplex product = x[0];
            int index = 0;
            for (int i = 1; i < n; i++)
            {
                index += stride;
                product *= x[index];
            }

            return new DoubleComplex(product.Real, product.Imag);
        }

        public static DoubleComplex SumOfSquares(int n,
                                         DoubleComplexDataBlock x,
                                         int stride)
        {
            DoubleComplex sum = (DoubleComplex) 0.0;
            DoubleComplex sum2 = (DoubleComplex) 0.0;

            int index = 0;
            DoubleComplex data;
            for (int i = 0; i < n; i++)
            {
                data = x[index];
                sum2 += data;
                sum += (data*data);

                index += stride;
            }

            DoubleComplex result = sum - (sum2*sum2/ (double) n);
            return new DoubleComplex(result.Real, result.Imag);
        }

        public static DoubleComplex Variance(int n,
                                     DoubleComplexDataBlock x,
                                     int stride)
        {   
            return SumOfSquares(n, x, stride) / (double) n;
        }

        #endregion

        #endregion // Vector-vector managed routines
        
        #region Matrix-matrix routines

        #region Float Specialization

        /// <summary>
        /// Copies column by column with one BLAS copy per column: count = rows elements along the
        /// row stride. The row and column offsets are simply added to the base offset, so callers
        /// must give them already scaled by their strides.
        /// </summary>
        public static void Copy(int rows,
                                int cols,
                                FloatDataBlock AData,
                                int ARowOffset,
                                int AColOffset,
                                int ARowStride,
                                int AColStride,
                                FloatDataBlock BData,
                                int BRowOffset,
                                int BColOffset,
                                int BRowStride,
                                int BColStride)
        {
            int count = rows;
            int ax;
            int bx;
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset + ARowOffset
                                            + AColOffset + k*AColStride);
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset + BRowOffset
                                            + BColOffset + k*BColStride);

                scopy(ref count,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref BData.Data[bx],
                      ref BRowStride);
            }
        }

        public static void Copy(int rows,
                                int cols,
                                FloatDataBlock AData,
                                int ARowStride,
                                int AColStride,
                                FloatDataBlock BData,
                                int BRowStride,
                                int BColStride)
        {
            int count = rows;

            int ax;
            int bx;
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset
                                            + k*AColStride);
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                         BData.Offset
                                            + k*BColStride);

                scopy(ref count,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref BData.Data[bx],
                      ref BRowStride);
            }
        }


        /// <summary>
        /// Computes B += A one column at a time with axpy. This works for any stride layout,
        /// including transposed views.
        /// </summary>
        public static void Add(int rows,
                               int cols,
                               FloatDataBlock AData,
                               int ARowStride,
                               int AColStride,
                               FloatDataBlock BData,
                               int BRowStride,
                               int BColStride)
        {
            float one = 1.0f;
            int count = rows;
            int ax;
            int bx;
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset + k*AColStride);
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset + k*BColStride);

                saxpy(ref count,
                      ref one,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref BData.Data[bx],
                      ref BRowStride);
            }
        }

        public static void Subtract(int rows, 
                                    int cols,
                                    FloatDataBlock AData,
                                    int ARowStride,
                                    int AColStride,
                                    FloatDataBlock BData,
                                    int BRowStride,
                                    int BColStride)
        {
            float negOne = -1.0f;
            int count = rows;

            int ax;
            int bx;
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset
                                            + k*AColStride);
            
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset 
                                            + k*BColStride);
                                        
                                        
                // The operands are swapped as in the vector Subtract, giving A = A - B. A is the
                // output here, unlike Add, where B is updated.
                saxpy(ref count, 
                      ref negOne,
                      ref BData.Data[bx], 
                      ref BRowStride,
                      ref AData.Data[ax], 
                      ref ARowStride);
            }
        }


        /// <summary>
        /// Element-wise B *= A, using raw stride products relative to each block's indexer.
        /// </summary>
        public static void Multiply(int rows,
                                    int cols,
                                    FloatDataBlock AData,
                                    int ARowStride,
                                    int AColStride,
                                    FloatDataBlock BData,
                                    int BRowStride,
                                    int BColStride)
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    BData[i*BRowStride + j*BColStride] 
                        *= AData[i*ARowStride + j*AColStride];
                }
            }
        }
        
        /// <summary>
        /// Element-wise A /= B. Note that the output operand is the opposite of Multiply's.
        /// </summary>
        public static void Divide(int rows,
                                  int cols,
                                  FloatDataBlock AData,
                                  int ARowStride,
                                  int AColStride,
                                  FloatDataBlock BData,
                                  int BRowStride,
                                  int BColStride)
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    AData[i*ARowStride + j*AColStride]
                        /= BData[i*BRowStride + j*BColStride];
                }
            }
        }


        public static void Add(int rows,
                               int cols,
                               FloatDataBlock AData,
                               int ARowStride,
                               int AColStride,
                               FloatDataBlock BData,
                               int BRowStride,
                               int BColStride,
                               FloatDataBlock CData,
                               int CRowStride,
                               int CColStride)
        {
            float one = 1.0f;
            int count = rows;

            int ax;
            int bx;
            int cx;

            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                       AData.Offset 
                                            + k*AColStride);
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset 
                                            + k*BColStride);
                                         
                cx = AdjustVectorOffset(count,
                                        CRowStride,
                                        CData.Offset 
                                            + k*CColStride);

                // B is copied into C before A is added, so C may alias B but must not partly
                // overlap A.
                scopy(ref count,
                      ref BData.Data[bx],
                      ref BRowStride,
                      ref CData.Data[cx],
                      ref CRowStride);
                      
                saxpy(ref count,
                      ref one,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref CData.Data[cx],
                      ref CRowStride);
            }
        }

        public static void Subtract(int rows, 
                                    int cols,
                                    FloatDataBlock AData,
                                    int ARowStride,
                                    int AColStride,
                                    FloatDataBlock BData,
                                    int BRowStride,
                                    int BColStride,
                                    FloatDataBlock CData,
                                    int CRowStride,
                                    int CColStride)
        {
            float negOne = -1.0f;
            int count = rows;

            int ax;
            int bx;
            int cx;

            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset
                                            + k*AColStride);
                
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset 
                                            + k*BColStride);
                
                cx = AdjustVectorOffset(count,
                                        CRowStride,
                                        CData.Offset
                                            + k*CColStride);

                // A is copied into C first and then B is subtracted, giving C = A - B.
                scopy(ref count,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref CData.Data[cx],
                      ref CRowStride);

                saxpy(ref count, 
                      ref negOne,
                      ref BData.Data[bx], 
                      ref BRowStride,
                      ref CData.Data[cx], 
                      ref CRowStride);
            }
        }

        public static void Multiply(int rows,
                                    int cols,
                                    FloatDataBlock AData,
                                    int ARowStride,
                                    int AColStride,
                                    FloatDataBlock BData,
                                    int BRowStride,
                                    int BColStride,
                                    FloatDataBlock CData,
                                    int CRowStride,
                                    int CColStride)
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    CData[i*CRowStride + j*CColStride]
                        = BData[i*BRowStride + j*BColStride]
                        * AData[i*ARowStride + j*AColStride];
                }
            }
        }
        public static void Divide(int rows,
                                  int cols,
                                  FloatDataBlock AData,
                                  int ARowStride,
                                  int AColStride,
                                  FloatDataBlock BData,
                                  int BRowStride,
                                  int BColStride,
                                  FloatDataBlock CData,
                                  int CRowStride,
                                  int CColStride)
        {
            for (int i = 0; i < rows; i ++)
            {
                for (int j = 0; j < cols; j++)
                {
                    CData[i*CRowStride + j*CColStride]
                        = AData[i*ARowStride + j*AColStride]
                        / BData[i*BRowStride + j*BColStride];
                }
            }
        }


        public static void Increment(int rows,
                                     int cols,
                                     FloatDataBlock AData,
                                     int ARowStride,
                                     int AColStride)
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    AData[i*ARowStride + j*AColStride]++;
                }
            }
        }
        public static void Decrement(int rows,
                                     int cols,
                                     FloatDataBlock AData,
                                     int ARowStride,
                                     int AColStride)
        {
            for (int i = 0; i < rows; i ++)
            {
                for (int j = 0; j < cols; j++)
                {
                    AData[i*ARowStride + j*AColStride]--;
                }
            }
        }

        // matrix-scalar multiply
        public static void Scale(int rows, 
                                 int cols, 
                                 float a,
                                 FloatDataBlock AData,
                                 int ARowStride,
                                 int AColStride)
        {
            int count = rows;
            int ax;
            
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset 
                                            + k*AColStride);
                
                sscal(ref count, 
                      ref a, 
                      ref AData.Data[ax], 
                      ref ARowStride);
              
            }
        }

        public static void Scale(int rows, 
                                 int cols, 
                                 float a,
                                 FloatDataBlock AData,
                                 int ARowStride,
                                 int AColStride,
                                 FloatDataBlock BData,
                                 int BRowStride,
                                 int BColStride)
        {

            int count = rows;

            int ax;
            int bx;

            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset 
                                            + k*AColStride);

                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset 
                                            + k*BColStride);
                                        
                scopy(ref count,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref BData.Data[bx],
                      ref BRowStride);
                
                sscal(ref count, 
                      ref a, 
                      ref BData.Data[bx], 
                      ref BRowStride);
              
            }
        }

        // matrix-matrix product:  C = A*B, 
        // where A is m-by-k, B is k-by-n, and C is m-by-n
        public static void Product(int m,
                                   int n,
                                   int k,
                                   FloatDataBlock a,
                                   int aRowStride,
                                   int aColStride,
                                   FloatDataBlock b,
                                   int bRowStride,
                                   int bColStride,
                                   FloatDataBlock c,
                                   int cRowStride,
                                   int cColStride,
                                   bool zeroC)
        {
            sbyte transa = (sbyte) 'N';
            sbyte transb = (sbyte) 'N';

            
            // The BLAS gemm fast path needs all three matrices column-major with lda equal to the
            // row count: A is m x k, B is k x n, C is m x n.
            bool compact = IsCompactStride(m, aRowStride, aColStride)
                && IsCompactStride(k, bRowStride, bColStride)
                && IsCompactStride(m, cRowStride, cColStride);

            if (compact)
            {
                float alpha = 1.0f;
                // beta = 1 means gemm adds into the existing C. Without zeroC the product is
                // accumulated onto whatever C already holds.
                float beta = 1.0f;
                if (zeroC)
                {
                    // Clearing m*n entries from Offset is valid only because C is known to be
                    // compact here.
                    Array.Clear(c.Data, c.Offset, m*n);
                }

                // MatrixA and matrixB are contiguous
                sgemm(ref transa, 
                      ref transb, 
                      ref m, 
                      ref n, 
                      ref k,
                      ref alpha,
                      ref a.Data[a.Offset],
                      ref m,
                      ref b.Data[b.Offset],
                      ref k,
                      ref beta,
                      ref c.Data[c.Offset],
                      ref m);
            }
            else
            {
                // The strided fallback overwrites each C entry with its dot product, so it never
                // accumulates. This is a different meaning from the gemm path when zeroC is false.
                NonCompactProduct(m,
                                  n,
                                  k,
                                  transa,
                                  transb,
                                  a,
                                  aRowStride,
                                  aColStride,
                                  b,
                                  bRowStride,
                                  bColStride,
                                  c,
                                  cRowStride,
                                  cColStride,
                                  compact);
            }

        }

        public static void Product(int m,
                                   int n,
                                   int k,
                                   FloatDataBlock a,
                                   int aRowStride,
                                   int aColStride,
                                   FloatDataBlock b,
                                   int bRowStride,
                                   int bColStride,
                                   FloatDataBlock c,
                                   int cRowStride,
                                   int cColStride)
        {
            Product(m, n, k, 
                    a, aRowStride, aColStride,
                    b, bRowStride, bColStride,
                    c, cRowStride, cColStride, false);
                   
        }
        public static void TransposeProduct(int m,
                                            int n,
                                            int k,
                                            FloatDataBlock a,
                                            int aRowStride,
                                            int aColStride,
                                            FloatDataBlock b,
                                            int bRowStride,
                                            int bColStride,
                                            FloatDataBlock c,
                                            int cRowStride,
                                            int cColStride,
                                            bool zeroC)
        {
            sbyte transa = (sbyte) 'T';
            sbyte transb = (sbyte) 'N';

            // For A' * B, A is stored k x m, so its compactness is checked against k, and its lda
            // is k.
            bool compact = IsCompactStride(k, aRowStride, aColStride)
                && IsCompactStride(k, bRowStride, bColStride)
                && IsCompactStride(m, cRowStride, cColStride);

            if (compact)
            {
                if (zeroC)
                {
                    Array.Clear(c.Data, c.Offset, m*n);
                }

                float alpha = 1.0f;
                float beta = 1.0f;

                sgemm(ref transa, 
                      ref transb, 
                      ref m, 
                      ref n, 
                      ref k,
                      ref alpha,
                      ref a.Data[a.Offset],
                      ref k,
                      ref b.Data[b.Offset],
                      ref k,
                      ref beta,
                      ref c.Data[c.Offset],
                      ref m);
            }
            else
            {
                NonCompactProduct(m,
                                  n,
                                  k,
                                  transa,
                                  transb,
                                  a,
                                  aRowStride,
                                  aColStride,
                                  b,
                                  bRowStride,
                                  bColStride,
                                  c,
                                  cRowStride,
                                  cColStride,
                                  compact); 
            }
        }
        public static void TransposeProduct(int m,
                                            int n,
                                            int k,
                                            FloatDataBlock a,
                                            int aRowStride,
                                            int aColStride,
                                            FloatDataBlock b,
                                            int bRowStride,
                                            int bColStride,
                                            FloatDataBlock c,
                                            int cRowStride,
                                            int cColStride)
        {
            TransposeProduct(m, n, k,
                             a, aRowStride, aColStride,
                             b, bRowStride, bColStride,
                             c, cRowStride, cColStride, false);

        }

        /// <summary>
        /// Forms each C[i,j] as a dot product of row i of op(A) and column j of op(B) with
        /// arbitrary strides. After TransposeSizes, am is the row count of op(A) and bm the column
        /// count of op(B). an keeps the original k, which is the dot length when A is not
        /// transposed.
        /// </summary>
        public static void NonCompactProduct(int m,
                                             int n,
                                             int k,
                                             sbyte transa,
                                             sbyte transb,
                                             FloatDataBlock a,
                                             int aRowStride,
                                             int aColStride,
                                             FloatDataBlock b,
                                             int bRowStride,
                                             int bColStride,
                                             FloatDataBlock c,
                                             int cRowStride,
                                             int cColStride,
                                             bool compact)
        {
            int am = m;
            int an = k;
            
            if ((transa == 'T') || (transa == 't'))
            {
                // After the swap, m and k hold A's stored dimensions. am takes the stored column
                // count, which is op(A)'s row count.
                TransposeSizes(ref m, ref k, ref aRowStride, ref aColStride);
                am = k;
            }

            int bm = n;

            if ((transb == 'T') || (transb == 't'))
            {
                TransposeSizes(ref k, ref n, ref bRowStride, ref bColStride);
                bm = k;
            }
            

            int aIndex1;
            int bIndex1;
            double sum;

            for (int i = 0; i < am; i++)
            {
                aIndex1 = AdjustVectorOffset(k,
                                             aColStride,
                                             a.Offset + i*aRowStride);

                for (int j = 0; j < bm; j++)
                {
                    bIndex1 = AdjustVectorOffset(k,
                                                 bRowStride,
                                                 j*bColStride + b.Offset);
                       
                    sum = 0.0;
                    sdot(ref sum, 
                         ref an, 
                         ref a.Data[aIndex1], 
                         ref aColStride,
                         ref b.Data[bIndex1],
                         ref bRowStride);

                    // The result is written in place of C's old value, narrowing the double sum to
                    // float.
                    c.Data[c.Offset + i*cRowStride + j*cColStride]
                        = (float) sum;       
                }

            }

        }

        // matrix-vector product
        public static void Product(int m,
                                    int n, 
                                    FloatDataBlock a, 
                                    int aRowStride,
                                    int aColStride,
                                    FloatDataBlock x, 
                                    int xStride,
                                    FloatDataBlock y, 
                                    int yStride)
        {
            // The y offset is derived from n, the length of x, although y has m entries. For
            // negative strides this gives a shifted start.
            int xOffset = AdjustVectorOffset(n, xStride, x.Offset);
            int yOffset = AdjustVectorOffset(n, yStride, y.Offset);

            if (IsCompactStride(m, aRowStride, aColStride))
            {
                // matrixA is contiguous
                float alpha = 1.0f;
                // beta = 1, so the gemv path computes y += A*x. The strided branch below assigns y
                // = A*x instead.
                float beta = 1.0f;
                sbyte trans = (sbyte)'N';

                sgemv(ref trans, 
                      ref m, 
                      ref n, 
                      ref alpha, 
                      ref a.Data[a.Offset], 
                      ref m,
                      ref x.Data[xOffset], 
                      ref xStride, 
                      ref beta, 
                      ref y.Data[yOffset], 
                      ref yStride); 
            }
            else
            {
                int aIndex1;

                for (int i = 0; i < m; i++)
                {
                    aIndex1 = AdjustVectorOffset(n,
                                                 aColStride,
                                                 a.Offset + i*aRowStride);

                    double sum = 0.0;
                    sdot(ref sum, 
                        ref n, 
                        ref a.Data[aIndex1],
                        ref aColStride,
                        ref x.Data[xOffset], 
                        ref xStride);

                    y.Data[yOffset + i*yStride] = (float) sum;
                }
            }
        }
    

        /// <summary>
        /// This assumes a column-major layout with lda equal to rows. ipvt comes back 0-based. A
        /// positive info is the 1-based index of the first exactly zero pivot.
        /// </summary>
        public static int LUFactorization(int rows, 
                                          int cols,
                                          FloatDataBlock a,
                                          int[] ipvt)
        {
            int info = 0;

            sgetrf(ref rows, ref cols, 
                   ref a.Data[a.Offset], ref rows,
                   ref ipvt[0], ref info);

            AdjustIndicesDown(ipvt);

            return info;
        }

        public static int LUSolve(int n, 
                                  int nrhs,
                                  FloatDataBlock a,
                                  int lda,
                                  int[] ipvt,
                                  FloatDataBlock b,
                                  int ldb)
        {
            // ipvt is kept 0-based by the managed side. It is made 1-based for getrs and restored
            // afterwards, so the caller's array is left unchanged.
            AdjustIndicesUp(ipvt);

            int info = 0;
            sbyte no = (sbyte) 'N';
            
            sgetrs(ref no, ref n, ref nrhs,
                   ref a.Data[a.Offset], ref lda,
                   ref ipvt[0], ref b.Data[b.Offset], ref ldb,
                   ref info);

            AdjustIndicesDown(ipvt);

            return info;
        }          

        public static int LUInverse(int n, 
                                    FloatDataBlock a,
                                    int lda,
                                    int[] ipvt)
        {

            // getri needs the 1-based pivots that getrf produced.
            AdjustIndicesUp(ipvt);

            // Compute workspace size with query call
            int lwork = -1;
            // The first call, with lwork = -1, only asks for the optimal workspace size, which
            // LAPACK stores in work[0]. The second call does the inversion.
            float[] work = new float[1];
            int info = 0;
                
            sgetri(ref n, 
                   ref a.Data[a.Offset], ref lda,
                   ref ipvt[0], ref work[0], 
                   ref lwork, ref info);        

            lwork = (int) work[0];
            work = new float[lwork];
                
            sgetri(ref n, 
                   ref a.Data[a.Offset], ref lda,
                   ref ipvt[0], ref work[0], 
                   ref lwork, ref info);    
                   
            AdjustIndicesDown(ipvt);  

            return info;
        }
        /// <summary>
        /// Sizes the workspace as LAPACK ?gecon requires: work 4n and iwork n. anorm must be the
        /// 1-norm or infinity-norm of the original matrix, matching norm, and a must already hold
        /// its LU factors. The return value is the reciprocal condition estimate; info is not
        /// reported.
        /// </summary>
        public static float LUCond(sbyte norm, 
                                    int n,                         
                                    float anorm,
                                    FloatDataBlock a,
                                    int lda)
        {
            int[] iwork = new int[n];
            float[] work = new float[4*n];

            float rcond = 0.0f;
            int info = 0;

            sgecon(ref norm, 
                   ref n, 
                   ref a.Data[a.Offset], ref lda, 
                   ref anorm, 
                   ref rcond, 
                   ref work[0], ref iwork[0], 
                   ref info);
        
            return rcond;
        }
       

        /// <summary>
        /// Rank-revealing least squares by complete orthogonal factorization (gelsy). On success it
        /// returns the effective rank. Otherwise it returns info, which is negative for an illegal
        /// argument, so a rank and an error are told apart only by sign. jpvt is read as 1-based
        /// input (0 entries are free columns) and comes back 0-based.
        /// </summary>
        public static int LeastSquareCO(int m, 
                                        int n, 
                                        int nrhs, 
                                        FloatDataBlock a, 
                                        int lda, 
                                        FloatDataBlock b, 
                                        int ldb,
                                        int[] jpvt,
                                        float rcond)
        {
            int info = 0;
            int rank = 0;

            // Compute workspace size with query call
            int lwork = -1;
            float[] work = new float[1];

            sgelsy(ref m, ref n, ref nrhs,
                   ref a.Data[a.Offset], ref lda,
                   ref b.Data[b.Offset], ref ldb,
                   ref jpvt[0], ref rcond, ref rank,
                   ref work[0], ref lwork, ref info);
                   
            lwork = (int) work[0];            

            // Allocate workspace, and compute solution
            work = new float[lwork]; 

            sgelsy(ref m, ref n, ref nrhs,
                   ref a.Data[a.Offset], ref lda,
                   ref b.Data[b.Offset], ref ldb,
                   ref jpvt[0], ref rcond, ref rank,
                   ref work[0], ref lwork, ref info);
            
            AdjustIndicesDown(jpvt);

            if (info == 0)
            {
                return rank;
            }
            else
            {
                return info;
            }        

        }
    
        /// <summary>
        /// Solves op(A) X = B in place in B, with A on the left and a non-unit diagonal.
        /// </summary>
        public static void SolveTriSystem(sbyte uplo,
                                          sbyte transa,
                                          int m,
                                          int n,
                                          FloatDataBlock a,
                                          int lda,
                                          FloatDataBlock b,
                                          int ldb)
        {   

            float alpha = 1.0f;
            sbyte side = (sbyte)'L';
            sbyte diag = (sbyte)'N';
            strsm(ref side, 
                    ref uplo, 
                    ref transa, 
                    ref diag, 
                    ref m, 
                    ref n,
                    ref alpha, 
                    ref a.Data[a.Offset], 
                    ref lda,
                    ref b.Data[b.Offset], 
                    ref ldb);
                    

        }
        #endregion

        #region Double Specialization

        public static void Copy(int rows,
                                int cols,
                                DoubleDataBlock AData,
                                int ARowOffset,
                                int AColOffset,
                                int ARowStride,
                                int AColStride,
                                DoubleDataBlock BData,
                                int BRowOffset,
                                int BColOffset,
                                int BRowStride,
                                int BColStride)
        {
            int count = rows;
            int ax;
            int bx;
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset + ARowOffset
                                            + AColOffset + k*AColStride);
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset + BRowOffset
                                            + BColOffset + k*BColStride);

                dcopy(ref count,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref BData.Data[bx],
                      ref BRowStride);
            }
        }

        public static void Copy(int rows,
                                int cols,
                                DoubleDataBlock AData,
                                int ARowStride,
                                int AColStride,
                                DoubleDataBlock BData,
                                int BRowStride,
                                int BColStride)
        {
            int count = rows;
            
            int ax;
            int bx;
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset 
                                            + k*AColStride);
                                        
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                         BData.Offset
                                            + k*BColStride);

                dcopy(ref count,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref BData.Data[bx],
                      ref BRowStride);
            }
        }


        public static void Add(int rows,
                               int cols,
                               DoubleDataBlock AData,
                               int ARowStride,
                               int AColStride,
                               DoubleDataBlock BData,
                               int BRowStride,
                               int BColStride)
        {
            double one = 1.0;
            int count = rows;
            int ax;
            int bx;
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset + k*AColStride);
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset + k*BColStride);

                daxpy(ref count, 
                      ref one,
                      ref AData.Data[ax], 
                      ref ARowStride,
                      ref BData.Data[bx], 
                      ref BRowStride);
            }
        }


        public static void Subtract(int rows, 
                                    int cols,
                                    DoubleDataBlock AData,
                                    int ARowStride,
                                    int AColStride,
                                    DoubleDataBlock BData,
                                    int BRowStride,
                                    int BColStride)
        {
            double negOne = -1.0;
            int count = rows;

            int ax;
            int bx;
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset
                                            + k*AColStride);
                                            
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset 
                                            + k*BColStride);
                                        
                daxpy(ref count, 
                      ref negOne,
                      ref BData.Data[bx], 
                      ref BRowStride,
                      ref AData.Data[ax], 
                      ref ARowStride);
                                        
            }
        }


        public static void Multiply(int rows,
                                    int cols,
                                    DoubleDataBlock AData,
                                    int ARowStride,
                                    int AColStride,
                                    DoubleDataBlock BData,
                                    int BRowStride,
                                    int BColStride)
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    BData[i*BRowStride + j*BColStride] 
                        *= AData[i*ARowStride + j*AColStride];
                }
            }
        }
        public static void Divide(int rows,
                                  int cols,
                                  DoubleDataBlock AData,
                                  int ARowStride,
                                  int AColStride,
                                  DoubleDataBlock BData,
                                  int BRowStride,
                                  int BColStride)
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    AData[i*ARowStride + j*AColStride] 
                        /= BData[i*BRowStride + j*BColStride];
                }
            }
        }


        public static void Add(int rows,
                               int cols,
                               DoubleDataBlock AData,
                               int ARowStride,
                               int AColStride,
                               DoubleDataBlock BData,
                               int BRowStride,
                               int BColStride,
                               DoubleDataBlock CData,
                               int CRowStride,
                               int CColStride)
        {
            double one = 1.0;
            int count = rows;

            int ax;
            int bx;
            int cx;

            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                       AData.Offset 
                                            + k*AColStride);
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset 
                                            + k*BColStride);
                                         
                cx = AdjustVectorOffset(count,
                                        CRowStride,
                                        CData.Offset 
                                            + k*CColStride);

                dcopy(ref count,
                      ref BData.Data[bx],
                      ref BRowStride,
                      ref CData.Data[cx],
                      ref CRowStride);

                daxpy(ref count,
                      ref one,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref CData.Data[cx],
                      ref CRowStride);
            }
        }

        /// <summary>
        /// This method only changes a local and has no observable effect.
        /// </summary>
        public static void Init()
        {
            int i = 4;
            i++;
        }
        public static void Subtract(int rows, 
                                    int cols,
                                    DoubleDataBlock AData,
                                    int ARowStride,
                                    int AColStride,
                                    DoubleDataBlock BData,
                                    int BRowStride,
                                    int BColStride,
                                    DoubleDataBlock CData,
                                    int CRowStride,
                                    int CColStride)
        {
            double negOne = -1.0;
            int count = rows;

            int ax;
            int bx;
            int cx;

            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset
                                            + k*AColStride);
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset 
                                            + k*BColStride);
                cx = AdjustVectorOffset(count,
                                        CRowStride,
                                        CData.Offset
                                            + k*CColStride);

                dcopy(ref count,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref CData.Data[cx],
                      ref CRowStride);

                daxpy(ref count, 
                      ref negOne,
                      ref BData.Data[bx], 
                      ref BRowStride,
                      ref CData.Data[cx], 
                      ref CRowStride);
            }
        }

        public static void Multiply(int rows,
                                    int cols,
                                    DoubleDataBlock AData,
                                    int ARowStride,
                                    int AColStride,
                                    DoubleDataBlock BData,
                                    int BRowStride,
                                    int BColStride,
                                    DoubleDataBlock CData,
                                    int CRowStride,
                                    int CColStride)
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    CData[i*CRowStride + j*CColStride]
                        = BData[i*BRowStride + j*BColStride]
                        * AData[i*ARowStride + j*AColStride];
                }
            }
        }
        public static void Divide(int rows,
                                  int cols,
                                  DoubleDataBlock AData,
                                  int ARowStride,
                                  int AColStride,
                                  DoubleDataBlock BData,
                                  int BRowStride,
                                  int BColStride,
                                  DoubleDataBlock CData,
                                  int CRowStride,
                                  int CColStride)
        {
            for (int i = 0; i < rows; i ++)
            {
                for (int j = 0; j < cols; j++)
                {
                    CData[i*CRowStride + j*CColStride]
                        = AData[i*ARowStride + j*AColStride]
                        / BData[i*BRowStride + j*BColStride];
                }
            }
        }


        public static void Increment(int rows,
                                     int cols,
                                     DoubleDataBlock AData,
                                     int ARowStride,
                                     int AColStride)
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    AData[i*ARowStride + j*AColStride]++;
                }
            }
        }
        public static void Decrement(int rows,
                                     int cols,
                                     DoubleDataBlock AData,
                                     int ARowStride,
                                     int AColStride)
        {
            for (int i = 0; i < rows; i ++)
            {
                for (int j = 0; j < cols; j++)
                {
                    AData[i*ARowStride + j*AColStride]--;
                }
            }
        }

        // matrix-scalar multiply
        public static void Scale(int rows, 
                                 int cols, 
                                 double a,
                                 DoubleDataBlock AData,
                                 int ARowStride,
                                 int AColStride)
        {
            int count = rows;
            int ax;
            
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset 
                                            + k*AColStride);
                
                dscal(ref count, 
                      ref a, 
                      ref AData.Data[ax], 
                      ref ARowStride);
              
            }
        }

        public static void Scale(int rows, 
                                 int cols, 
                                 double a,
                                 DoubleDataBlock AData,
                                 int ARowStride,
                                 int AColStride,
                                 DoubleDataBlock BData,
                                 int BRowStride,
                                 int BColStride)
        {

            int count = rows;

            int ax;
            int bx;

            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset 
                                            + k*AColStride);

                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset 
                                            + k*BColStride);
                                        
                dcopy(ref count,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref BData.Data[bx],
                      ref BRowStride);
                
                dscal(ref count, 
                      ref a, 
                      ref BData.Data[bx], 
                      ref BRowStride);
              
            }
        }

        // matrix-matrix product:  C = A*B, 
        // where A is m-by-k, B is k-by-n, and C is m-by-n
        public static void Product(int m,
                                    int n,
                                    int k,
                                    DoubleDataBlock a,
                                    int aRowStride,
                                    int aColStride,
                                    DoubleDataBlock b,
                                    int bRowStride,
                                    int bColStride,
                                    DoubleDataBlock c,
                                    int cRowStride,
                                    int cColStride,
                                    bool zeroC)
        {
            sbyte transa = (sbyte) 'N';
            sbyte transb = (sbyte) 'N';

            
            bool compact = IsCompactStride(m, aRowStride, aColStride)
                            && IsCompactStride(k, bRowStride, bColStride)
                            && IsCompactStride(m, cRowStride, cColStride);
                                        
            
            if (compact)
            {
                // MatrixA and matrixB are contiguous
                if (zeroC)
                {
                    Array.Clear(c.Data, c.Offset, m*n);
                }

                double alpha = 1.0;
                double beta = 1.0;

    
                dgemm(ref transa, 
                      ref transb, 
                      ref m, 
                      ref n, 
                      ref k,
                      ref alpha,
                      ref a.Data[a.Offset],
                      ref m,
                      ref b.Data[b.Offset],
                      ref k,
                      ref beta,
                      ref c.Data[c.Offset],
                      ref m);
            }
            else
            {
                NonCompactProduct(m,
                                  n,
                                  k,
                                  transa,
                                  transb,
                                  a,
                                  aRowStride,
                                  aColStride,
                                  b,
                                  bRowStride,
                                  bColStride,
                                  c,
                                  cRowStride,
                                  cColStride );
            }

        }

        public static void Product(int m,
                                    int n,
                                    int k,
                                    DoubleDataBlock a,
                                    int aRowStride,
                                    int aColStride,
                                    DoubleDataBlock b,
                                    int bRowStride,
                                    int bColStride,
                                    DoubleDataBlock c,
                                    int cRowStride,
                                    int cColStride)
        {
            Product(m, n, k, 
                    a, aRowStride, aColStride,
                    b, bRowStride, bColStride,
                    c, cRowStride, cColStride, false);
                   
        }

        public static void TransposeProduct(int m,
                                            int n,
                                            int k,
                                            DoubleDataBlock a,
                                            int aRowStride,
                                            int aColStride,
                                            DoubleDataBlock b,
                                            int bRowStride,
                                            int bColStride,
                                            DoubleDataBlock c,
                                            int cRowStride,
                                            int cColStride,
                                            bool zeroC)
        {

            sbyte transa = (sbyte) 'T';
            sbyte transb = (sbyte) 'N';

            
            bool compact = IsCompactStride(k, aRowStride, aColStride)
                            && IsCompactStride(k, bRowStride, bColStride)
                            && IsCompactStride(m, cRowStride, cColStride);
                                        
            
            if (compact)
            {
                // MatrixA and matrixB are contiguous

                if (zeroC)
                {
                    Array.Clear(c.Data, c.Offset, m*n);
                }

                double alpha = 1.0;
                double beta = 1.0;

                dgemm(ref transa, 
                      ref transb, 
                      ref m, 
                      ref n, 
                      ref k,
                      ref alpha,
                      ref a.Data[a.Offset],
                      ref k,
                      ref b.Data[b.Offset],
                      ref k,
                      ref beta,
                      ref c.Data[c.Offset],
                      ref m);
            }
            else
            {
                NonCompactProduct(m,
                                  n,
                                  k,
                                  transa,
                                  transb,
                                  a,
                                  aRowStride,
                                  aColStride,
                                  b,
                                  bRowStride,
                                  bColStride,
                                  c,
                                  cRowStride,
                                  cColStride);
            }
        }
        
        /// <summary>
        /// Computes C = A * B'. Here B is stored n x k, so its compactness is checked against n,
        /// and its ldb is n.
        /// </summary>
        public static void ProductTranspose(int m,
                                            int n,
                                            int k,
                                            DoubleDataBlock a,
                                            int aRowStride,
                                            int aColStride,
                                            DoubleDataBlock b,
                                            int bRowStride,
                                            int bColStride,
                                            DoubleDataBlock c,
                                            int cRowStride,
                                            int cColStride,
                                            bool zeroC)
        {

            sbyte transa = (sbyte) 'N';
            sbyte transb = (sbyte) 'T';

            
            bool compact = IsCompactStride(m, aRowStride, aColStride)
                            && IsCompactStride(n, bRowStride, bColStride)
                            && IsCompactStride(m, cRowStride, cColStride);
                                        
            
            if (compact)
            {
                // MatrixA and matrixB are contiguous

                if (zeroC)
                {
                    Array.Clear(c.Data, c.Offset, m*n);
                }
                
                double alpha = 1.0;
                double beta = 1.0;

                dgemm(ref transa, 
                      ref transb, 
                      ref m, 
                      ref n, 
                      ref k,
                      ref alpha,
                      ref a.Data[a.Offset],
                      ref m,
                      ref b.Data[b.Offset],
                      ref n,
                      ref beta,
                      ref c.Data[c.Offset],
                      ref m);
            }
            else
            {
                NonCompactProduct(m,
                                  n,
                                  k,
                                  transa,
                                  transb,
                                  a,
                                  aRowStride,
                                  aColStride,
                                  b,
                                  bRowStride,
                                  bColStride,
                                  c,
                                  cRowStride,
                                  cColStride);  
            }
        }

        public static void TransposeProduct(int m,
                                            int n,
                                            int k,
                                            DoubleDataBlock a,
                                            int aRowStride,
                                            int aColStride,
                                            DoubleDataBlock b,
                                            int bRowStride,
                                            int bColStride,
                                            DoubleDataBlock c,
                                            int cRowStride,
                                            int cColStride)
        {
            TransposeProduct(m, n, k,
                             a, aRowStride, aColStride,
                             b, bRowStride, bColStride,
                             c, cRowStride, cColStride, false);

        }

        public static void NonCompactProduct(int m,
                                             int n,
                                             int k,
                                             sbyte transa,
                                             sbyte transb,
                                             DoubleDataBlock a,
                                             int aRowStride,
                                             int aColStride,
                                             DoubleDataBlock b,
                                             int bRowStride,
                                             int bColStride,
                                             DoubleDataBlock c,
                                             int cRowStride,
                                             int cColStride)
        {
            int am = m;
            int an = k;
            
            if ((transa == 'T') || (transa == 't'))
            {
                TransposeSizes(ref m, ref k, ref aRowStride, ref aColStride);
                am = k;
            }

            int bm = n;

            if ((transb == 'T') || (transb == 't'))
            {
                TransposeSizes(ref k, ref n, ref bRowStride, ref bColStride);
                bm = k;
            }


            int aIndex1;
            int bIndex1;
            double sum;
            for (int i = 0; i < am; i++)
            {
                aIndex1 = AdjustVectorOffset(k,
                                             aColStride,
                                             a.Offset + i*aRowStride);

                for (int j = 0; j < bm; j++)
                {
                    bIndex1 = AdjustVectorOffset(k,
                                                 bRowStride,
                                                 j*bColStride + b.Offset);
                       
                    sum = 0.0;
                    ddot(ref sum, 
                         ref an, 
                         ref a.Data[aIndex1], 
                         ref aColStride,
                         ref b.Data[bIndex1],
                         ref bRowStride);

                    c[i*cRowStride + j*cColStride] = sum;       
                }

            }

        }

        // matrix-vector product
        public static void Product(int m,
                                    int n, 
                                    DoubleDataBlock a, 
                                    int aRowStride,
                                    int aColStride,
                                    DoubleDataBlock x, 
                                    int xStride,
                                    DoubleDataBlock y, 
                                    int yStride)
        {
            int xOffset = AdjustVectorOffset(n, xStride, x.Offset);
            // As in the float version, the y offset is computed from n rather than m.
            int yOffset = AdjustVectorOffset(n, yStride, y.Offset);


            if (IsCompactStride(m, aRowStride, aColStride))
            {
                // MatrixA is contiguous
                double alpha = 1.0;
                double beta = 1.0;
                sbyte trans = (sbyte)'N';

                dgemv(ref trans, 
                      ref m, 
                      ref n, 
                      ref alpha, 
                      ref a.Data[a.Offset], 
                      ref m,
                      ref x.Data[xOffset], 
                      ref xStride, 
                      ref beta, 
                      ref y.Data[yOffset], 
                      ref yStride);
            }
            else
            {
                int aIndex1;

                int yIndex = 0;
                for (int i = 0; i < m; i++)
                {
                    aIndex1 = AdjustVectorOffset(n,
                                                 aColStride,
                                                 a.Offset + i*aRowStride);

                    double sum = 0.0;
                    ddot(ref sum, 
                        ref n, 
                        ref a.Data[aIndex1],
                        ref aColStride,
                        ref x.Data[xOffset], 
                        ref xStride);       

                    // The strided branch uses the indexer from 0 and ignores yOffset, and it
                    // overwrites y rather than accumulating into it.
                    y[yIndex] = sum;

                    yIndex += yStride;
                }
            }
        }
    

        public static int LUFactorization(int rows, 
                                          int cols,
                                          DoubleDataBlock a,
                                          int[] ipvt)
        {
            int info = 0;

            dgetrf(ref rows, ref cols, 
                   ref a.Data[a.Offset], ref rows,
                   ref ipvt[0], ref info);

            AdjustIndicesDown(ipvt);

            return info;
        }

        public static int LUSolve(int n, 
                                  int nrhs,
                                  DoubleDataBlock a,
                                  int lda,
                                  int[] ipvt,
                                  DoubleDataBlock b,
                                  int ldb)
        {
            AdjustIndicesUp(ipvt);

            int info = 0;
            sbyte no = (sbyte) 'N';
            
            dgetrs(ref no, ref n, ref nrhs,
                   ref a.Data[a.Offset], ref lda,
                   ref ipvt[0], ref b.Data[b.Offset], ref ldb,
                   ref info);

            AdjustIndicesDown(ipvt);

            return info;
        }      
      

        public static int LUInverse(int n, 
                                    DoubleDataBlock a,
                                    int lda,
                                    int[] ipvt)
        {

            AdjustIndicesUp(ipvt);

            // Compute workspace size with query call
            int lwork = -1;
            double[] work = new double[1];
            int info = 0;
                
            dgetri(ref n, 
                   ref a.Data[a.Offset], ref lda,
                   ref ipvt[0], ref work[0], 
                   ref lwork, ref info);        

            lwork = (int) work[0];
            work = new double[lwork];
                
            dgetri(ref n, 
                   ref a.Data[a.Offset], ref lda,
                   ref ipvt[0], ref work[0], 
                   ref lwork, ref info);    
                   
            AdjustIndicesDown(ipvt);  

            return info;
        }

        /// <summary>
        /// Solves A x = b by copying b into x and letting dgesv factor and solve in place. A is
        /// overwritten by its LU factors, and ipvt is left 1-based because it is not adjusted. A is
        /// assumed compact with lda = n.
        /// </summary>
        public static int Solve(int n,
                                DoubleDataBlock A,
                                int[] ipvt,
                                DoubleDataBlock b,
                                DoubleDataBlock x)
        {
            int nrhs = 1;
            int info = 0;
            
            int incx = 1;
            
            
            dcopy(ref n,
                  ref b.Data[b.Offset],
                  ref incx,
                  ref x.Data[x.Offset],
                  ref incx);
                  
            dgesv(ref n,
                  ref nrhs,
                  ref A.Data[A.Offset],
                  ref n,
                  ref ipvt[0],
                  ref x.Data[x.Offset],
                  ref n,
                  ref info);

            return info;
        }
    

        public static double LUCond(sbyte norm, 
                                    int n,                         
                                    double anorm,
                                    DoubleDataBlock a,
                                    int lda)
        {
            int[] iwork = new int[n];
            double[] work = new double[4*n];

            double rcond = 0.0;
            int info = 0;

            dgecon(ref norm, 
                   ref n, 
                   ref a.Data[a.Offset],
                   ref lda, 
                   ref anorm, 
                   ref rcond, 
                   ref work[0], ref iwork[0], 
                   ref info);
        
            return rcond;
        }

        /// <summary>
        /// Tridiagonal solve: dl, d and du are overwritten by the factorization and b by the
        /// solution. The return value is info, where a positive k means U(k,k) is exactly zero.
        /// </summary>
        public static int SolveTriDiag(int n, 
                                       int nrhs,
                                       DoubleDataBlock dl,
                                       DoubleDataBlock d,
                                       DoubleDataBlock du,
                                       DoubleDataBlock b,
                                       int ldb)
        {
            int ret_val = 0;
            dgtsv(ref n, ref nrhs, 
                  ref dl.Data[dl.Offset], 
                  ref d.Data[d.Offset],
                  ref du.Data[du.Offset], 
                  ref b.Data[b.Offset], 
                  ref ldb, ref ret_val);

            return ret_val;
        }


        /// <summary>
        /// Despite its name, this runs plain dgeqrf with no column pivoting; jpvt is never read or
        /// written.
        /// </summary>
        public static int QRWithPivot(int m,
                                      int n,
                                      DoubleDataBlock a,
                                      int lda,
                                      int[] jpvt,
                                      DoubleDataBlock tau)
        {
            int info = 0;

            // Compute workspace size with query call
            int lwork = -1;
            double[] work = new double[1];
            
            dgeqrf(ref m, 
                   ref n, 
                   ref a.Data[a.Offset],
                   ref lda,
                   ref tau.Data[tau.Offset],
                   ref work[0],
                   ref lwork,
                   ref info);
                   
            lwork = (int) work[0];            

            // Allocate workspace, and compute factorization
            work = new double[lwork]; 
            
            dgeqrf(ref m,
                   ref n,
                   ref a.Data[a.Offset],
                   ref lda,
                   ref tau.Data[tau.Offset],
                   ref work[0],
                   ref lwork,
                   ref info);
                   
           return info;
            
        }

        public static int QRDecomp(int m,
                                   int n,
                                   DoubleDataBlock a,
                                   int lda,
                                   DoubleDataBlock tau)
        {
            int info = 0;

            // Compute workspace size with query call
            int lwork = -1;
            double[] work = new double[1];
            
            dgeqrf(ref m, 
                   ref n, 
                   ref a.Data[a.Offset],
                   ref lda,
                   ref tau.Data[tau.Offset],
                   ref work[0],
                   ref lwork,
                   ref info);
                   
            lwork = (int) work[0];            

            // Allocate workspace, and compute factorization
            work = new double[lwork]; 
            
            dgeqrf(ref m,
                   ref n,
                   ref a.Data[a.Offset],
                   ref lda,
                   ref tau.Data[tau.Offset],
                   ref work[0],
                   ref lwork,
                   ref info);
                   
           return info;
            
        }
        
        /// <summary>
        /// Applies Q' from a prior dgeqrf to C from the left. k = m assumes m reflectors are
        /// stored, which requires n &gt;= m in the factorization.
        /// </summary>
        public static int QTransB(int m, 
                                  int n,
                                  DoubleDataBlock a,
                                  int lda,
                                  DoubleDataBlock tau,
                                  DoubleDataBlock c,
                                  int ldc)
        {
            sbyte side = (sbyte) 'L';
            int k = m;
            sbyte trans = (sbyte) 'T';
            int info = 0;
            
            // Compute workspace size with query
            int lwork = -1;
            double[] work = new double[1];
            
            dormqr(ref side,
                  ref trans,
                  ref m,
                  ref n,
                  ref k,
                  ref a.Data[a.Offset],
                  ref lda,
                  ref tau.Data[tau.Offset],
                  ref c.Data[c.Offset],
                  ref ldc,
                  ref work[0],
                  ref lwork,
                  ref info);
                  
            lwork = (int) work[0];            

            // Allocate workspace, and apply the reflectors
            work = new double[lwork]; 
            
            dormqr(ref side,
                  ref trans,
                  ref m,
                  ref n,
                  ref k,
                  ref a.Data[a.Offset],
                  ref lda,
                  ref tau.Data[tau.Offset],
                  ref c.Data[c.Offset],
                  ref ldc,
                  ref work[0],
                  ref lwork,
                  ref info);
                  
           return info;
            
        }
        
        public static int QB(int m,
                               int n,
                               DoubleDataBlock a,
                               int lda,
                               DoubleDataBlock tau,
                               DoubleDataBlock c,
                               int ldc)
        {
            sbyte side = (sbyte) 'L';
            int k = m;
            sbyte trans = (sbyte) 'N';
            int info = 0;
            
            // Compute workspace size with query
            int lwork = -1;
            double[] work = new double[1];
            
            dormqr(ref side,
                  ref trans,
                  ref m,
                  ref n,
                  ref k,
                  ref a.Data[a.Offset],
                  ref lda,
                  ref tau.Data[tau.Offset],
                  ref c.Data[c.Offset],
                  ref ldc,
                  ref work[0],
                  ref lwork,
                  ref info);
                  
            lwork = (int) work[0];            

            // Allocate workspace, and apply the reflectors
            work = new double[lwork]; 
            
            dormqr(ref side,
                  ref trans,
                  ref m,
                  ref n,
                  ref k,
                  ref a.Data[a.Offset],
                  ref lda,
                  ref tau.Data[tau.Offset],
                  ref c.Data[c.Offset],
                  ref ldc,
                  ref work[0],
                  ref lwork,
                  ref info);
                  
           return info;
            
        }

    
            
        public static void SolveTriSystem(sbyte uplo,
                                           sbyte transa,
                                           int m,
                                           int n,
                                           DoubleDataBlock a,
                                           int lda,
                                           DoubleDataBlock b,
                                           int ldb)
        {   

            double alpha = 1.0;
            sbyte side = (sbyte)'L';
            sbyte diag = (sbyte)'N';
            dtrsm(ref side, 
                    ref uplo, 
                    ref transa, 
                    ref diag, 
                    ref m, 
                    ref n,
                    ref alpha, 
                    ref a.Data[a.Offset], 
                    ref lda,
                    ref b.Data[b.Offset], 
                    ref ldb);
                    

        }
        
        
        public static int LeastSquareCO(int m, 
                                          int n, 
                                          int nrhs, 
                                          DoubleDataBlock a, 
                                          int lda, 
                                          DoubleDataBlock b, 
                                          int ldb, 
                                          int[] jpvt, 
                                          double rcond)
        {
            int info = 0;
            int rank = 0;

            // Compute workspace size with query call
            int lwork = -1;
            double[] work = new double[1];

            dgelsy(ref m, ref n, ref nrhs, 
                   ref a.Data[a.Offset], ref lda,
                   ref b.Data[b.Offset], ref ldb,
                   ref jpvt[0], ref rcond, ref rank, 
                   ref work[0], ref lwork, ref info);

            lwork = (int) work[0];            

            // Allocate workspace, and compute solution
            work = new double[lwork]; 
            
            dgelsy(ref m, ref n, ref nrhs, 
                   ref a.Data[a.Offset], ref lda,
                   ref b.Data[b.Offset], ref ldb,
                   ref jpvt[0], ref rcond, ref rank, 
                   ref work[0], ref lwork, ref info);

            AdjustIndicesDown(jpvt);

            if (info == 0)
            {
                return rank;
            }
            else
            {
                return info;
            }        

        }

        /// <summary>
        /// Full-rank least squares or minimum-norm solve by QR or LQ. The workspace is (min(m,n) +
        /// max(m,n,nrhs)) * 32, sized ahead rather than queried. Example: m = 10, n = 3, nrhs = 1
        /// gives (3 + 10) * 32 = 416.
        /// </summary>
        public static int LeastSqQRLQCalc(int m, 
                                          int n, 
                                          int nrhs,
                                          DoubleDataBlock a, 
                                          int lda, 
                                          DoubleDataBlock b, 
                                          int ldb)
        {
            sbyte notrans = (sbyte) 'N'; // no transpose
            int info = 0;
            
            int u, v;
            
            if (m < n)
            {
                u = m;
            }
            else
            {
                u = n;
            }

            if (m > n)
            {
                v = m;
            }
            else
            {
                v = n;
            }

            int lwork = (u + ((v > nrhs) ? v : nrhs))*32;
            
            double[] work = new double[lwork];

            dgels(ref notrans, ref m, ref n, ref nrhs, 
                ref a.Data[a.Offset],
                ref lda,
                ref b.Data[b.Offset],
                ref ldb, 
                ref work[0],
                ref lwork,
                ref info);

            return info;
        }

        #endregion
        #region Complex Specialization
        
        public static void Copy(int rows,
                                int cols,
                                DoubleComplexDataBlock AData,
                                int ARowOffset,
                                int AColOffset,
                                int ARowStride,
                                int AColStride,
                                DoubleComplexDataBlock BData,
                                int BRowOffset,
                                int BColOffset,
                                int BRowStride,
                                int BColStride)
        {
            int count = rows;
            int ax;
            int bx;
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset + ARowOffset
                                            + AColOffset + k*AColStride);
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset + BRowOffset
                                            + BColOffset + k*BColStride);

                zcopy(ref count,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref BData.Data[bx],
                      ref BRowStride);
            }
        }

        public static void Copy(int rows,
                                int cols,
                                DoubleComplexDataBlock AData,
                                int ARowStride,
                                int AColStride,
                                DoubleComplexDataBlock BData,
                                int BRowStride,
                                int BColStride)
        {
            int count = rows;
            
            int ax;
            int bx;
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset 
                                            + k*AColStride);
                                        
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                         BData.Offset
                                            + k*BColStride);

                zcopy(ref count,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref BData.Data[bx],
                      ref BRowStride);
            }
        }


        public static void Add(int rows,
                               int cols,
                               DoubleComplexDataBlock AData,
                               int ARowStride,
                               int AColStride,
                               DoubleComplexDataBlock BData,
                               int BRowStride,
                               int BColStride)
        {
            DoubleComplex one = new DoubleComplex(1,0);
            int count = rows;
            int ax;
            int bx;
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset + k*AColStride);
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset + k*BColStride);

                zaxpy(ref count, 
                      ref one,
                      ref AData.Data[ax], 
                      ref ARowStride,
                      ref BData.Data[bx], 
                      ref BRowStride);
            }
        }


        public static void Subtract(int rows, 
                                    int cols,
                                    DoubleComplexDataBlock AData,
                                    int ARowStride,
                                    int AColStride,
                                    DoubleComplexDataBlock BData,
                                    int BRowStride,
                                    int BColStride)
        {
            DoubleComplex negOne = new DoubleComplex(-1,0);
            int count = rows;

            int ax;
            int bx;
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset
                                            + k*AColStride);
                                            
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset 
                                            + k*BColStride);
                                        
                zaxpy(ref count, 
                      ref negOne,
                      ref BData.Data[bx], 
                      ref BRowStride,
                      ref AData.Data[ax], 
                      ref ARowStride);
                                        
            }
        }


        public static void Multiply(int rows,
                                    int cols,
                                    DoubleComplexDataBlock AData,
                                    int ARowStride,
                                    int AColStride,
                                    DoubleComplexDataBlock BData,
                                    int BRowStride,
                                    int BColStride)
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    BData[i*BRowStride + j*BColStride] 
                        *= AData[i*ARowStride + j*AColStride];
                }
            }
        }
        public static void Divide(int rows,
                                  int cols,
                                  DoubleComplexDataBlock AData,
                                  int ARowStride,
                                  int AColStride,
                                  DoubleComplexDataBlock BData,
                                  int BRowStride,
                                  int BColStride)
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    AData[i*ARowStride + j*AColStride] 
                        /= BData[i*BRowStride + j*BColStride];
                }
            }
        }


        public static void Add(int rows,
                               int cols,
                               DoubleComplexDataBlock AData,
                               int ARowStride,
                               int AColStride,
                               DoubleComplexDataBlock BData,
                               int BRowStride,
                               int BColStride,
                               DoubleComplexDataBlock CData,
                               int CRowStride,
                               int CColStride)
        {
            DoubleComplex one = new DoubleComplex(1,0);
            int count = rows;

            int ax;
            int bx;
            int cx;

            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                       AData.Offset 
                                            + k*AColStride);
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset 
                                            + k*BColStride);
                                         
                cx = AdjustVectorOffset(count,
                                        CRowStride,
                                        CData.Offset 
                                            + k*CColStride);

                zcopy(ref count,
                      ref BData.Data[bx],
                      ref BRowStride,
                      ref CData.Data[cx],
                      ref CRowStride);

                zaxpy(ref count,
                      ref one,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref CData.Data[cx],
                      ref CRowStride);
            }
        }

        public static void Subtract(int rows, 
                                    int cols,
                                    DoubleComplexDataBlock AData,
                                    int ARowStride,
                                    int AColStride,
                                    DoubleComplexDataBlock BData,
                                    int BRowStride,
                                    int BColStride,
                                    DoubleComplexDataBlock CData,
                                    int CRowStride,
                                    int CColStride)
        {
            DoubleComplex negOne = new DoubleComplex(-1, 0);
            int count = rows;

            int ax;
            int bx;
            int cx;

            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset
                                            + k*AColStride);
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset 
                                            + k*BColStride);
                cx = AdjustVectorOffset(count,
                                        CRowStride,
                                        CData.Offset
                                            + k*CColStride);

                zcopy(ref count,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref CData.Data[cx],
                      ref CRowStride);

                zaxpy(ref count, 
                      ref negOne,
                      ref BData.Data[bx], 
                      ref BRowStride,
                      ref CData.Data[cx], 
                      ref CRowStride);
            }
        }

        public static void Multiply(int rows,
                                    int cols,
                                    DoubleComplexDataBlock AData,
                                    int ARowStride,
                                    int AColStride,
                                    DoubleComplexDataBlock BData,
                                    int BRowStride,
                                    int BColStride,
                                    DoubleComplexDataBlock CData,
                                    int CRowStride,
                                    int CColStride)
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    CData[i*CRowStride + j*CColStride]
                        = BData[i*BRowStride + j*BColStride]
                        * AData[i*ARowStride + j*AColStride];
                }
            }
        }

        public static void Divide(int rows,
                                  int cols,
                                  DoubleComplexDataBlock AData,
                                  int ARowStride,
                                  int AColStride,
                                  DoubleComplexDataBlock BData,
                                  int BRowStride,
                                  int BColStride,
                                  DoubleComplexDataBlock CData,
                                  int CRowStride,
                                  int CColStride)
        {
            for (int i = 0; i < rows; i ++)
            {
                for (int j = 0; j < cols; j++)
                {
                    CData[i*CRowStride + j*CColStride]
                        = AData[i*ARowStride + j*AColStride]
                        / BData[i*BRowStride + j*BColStride];
                }
            }
        }

        // matrix-scalar multiply
        public static void Scale(int rows, 
                                 int cols, 
                                 DoubleComplex a,
                                 DoubleComplexDataBlock AData,
                                 int ARowStride,
                                 int AColStride)
        {
            int count = rows;
            int ax;
            
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset 
                                            + k*AColStride);
                
                zscal(ref count, 
                      ref a, 
                      ref AData.Data[ax], 
                      ref ARowStride);
              
            }
        }

        public static void Scale(int rows, 
                                 int cols, 
                                 DoubleComplex a,
                                 DoubleComplexDataBlock AData,
                                 int ARowStride,
                                 int AColStride,
                                 DoubleComplexDataBlock BData,
                                 int BRowStride,
                                 int BColStride)
        {

            int count = rows;

            int ax;
            int bx;

            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset 
                                            + k*AColStride);

                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset 
                                            + k*BColStride);
                                        
                zcopy(ref count,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref BData.Data[bx],
                      ref BRowStride);
                
                zscal(ref count, 
                      ref a, 
                      ref BData.Data[bx], 
                      ref BRowStride);
              
            }
        }

        // matrix-matrix product:  C = A*B, 
        // where A is m-by-k, B is k-by-n, and C is m-by-n

        public static void Product(int m,
                                   int n,
                                   int k,
                                   DoubleComplexDataBlock a,
                                   int aRowStride,
                                   int aColStride,
                                   DoubleComplexDataBlock b,
                                   int bRowStride,
                                   int bColStride,
                                   DoubleComplexDataBlock c,
                                   int cRowStride,
                                   int cColStride,
                                   bool zeroC)
        {
            sbyte transa = (sbyte) 'N';
            sbyte transb = (sbyte) 'N';


            bool compact = IsCompactStride(m, aRowStride, aColStride)
                && IsCompactStride(k, bRowStride, bColStride)
                && IsCompactStride(m, cRowStride, cColStride);

            if (compact)
            {
                if (zeroC)
                {
                    Array.Clear(c.Data, c.Offset, m*n);
                }

                DoubleComplex alpha = new DoubleComplex(1, 0);
                DoubleComplex beta = new DoubleComplex(1, 0);

                zgemm(ref transa, 
                      ref transb, 
                      ref m, 
                      ref n, 
                      ref k,
                      ref alpha,
                      ref a.Data[a.Offset],
                      ref m,
                      ref b.Data[b.Offset],
                      ref k,
                      ref beta,
                      ref c.Data[c.Offset],
                      ref m);
            }
            else
            {
                NonCompactProduct(m,
                                  n,
                                  k,
                                  transa,
                                  transb,
                                  a,
                                  aRowStride,
                                  aColStride,
                                  b,
                                  bRowStride,
                                  bColStride,
                                  c,
                                  cRowStride,
                                  cColStride,
                                  compact);
            }

        }

        public static void Product(int m,
                                   int n,
                                   int k,
                                   DoubleComplexDataBlock a,
                                   int aRowStride,
                                   int aColStride,
                                   DoubleComplexDataBlock b,
                                   int bRowStride,
                                   int bColStride,
                                   DoubleComplexDataBlock c,
                                   int cRowStride,
                                   int cColStride)
        {
            Product(m, n, k, 
                    a, aRowStride, aColStride,
                    b, bRowStride, bColStride,
                    c, cRowStride, cColStride, false);
                   
        }

        public static void TransposeProduct(int m,
                                            int n,
                                            int k,
                                            DoubleComplexDataBlock a,
                                            int aRowStride,
                                            int aColStride,
                                            DoubleComplexDataBlock b,
                                            int bRowStride,
                                            int bColStride,
                                            DoubleComplexDataBlock c,
                                            int cRowStride,
                                            int cColStride,
                                            bool zeroC)
        {
            sbyte transa = (sbyte) 'T';
            sbyte transb = (sbyte) 'N';


            bool compact = IsCompactStride(k, aRowStride, aColStride)
                && IsCompactStride(k, bRowStride, bColStride)
                && IsCompactStride(m, cRowStride, cColStride);

            if (compact)
            {
                if (zeroC)
                {
                    Array.Clear(c.Data, c.Offset, m*n);
                }

                DoubleComplex alpha = new DoubleComplex(1, 0);
                DoubleComplex beta = new DoubleComplex(1, 0);

                zgemm(ref transa, 
                      ref transb, 
                      ref m, 
                      ref n, 
                      ref k,
                      ref alpha,
                      ref a.Data[a.Offset],
                      ref k,
                      ref b.Data[b.Offset],
                      ref k,
                      ref beta,
                      ref c.Data[c.Offset],
                      ref m);
            }
            else
            {
                NonCompactProduct(m,
                                  n,
                                  k,
                                  transa,
                                  transb,
                                  a,
                                  aRowStride,
                                  aColStride,
                                  b,
                                  bRowStride,
                                  bColStride,
                                  c,
                                  cRowStride,
                                  cColStride,
                                  compact);
            }
        }

        public static void TransposeProduct(int m,
                                            int n,
                                            int k,
                                            DoubleComplexDataBlock a,
                                            int aRowStride,
                                            int aColStride,
                                            DoubleComplexDataBlock b,
                                            int bRowStride,
                                            int bColStride,
                                            DoubleComplexDataBlock c,
                                            int cRowStride,
                                            int cColStride)
        {
            TransposeProduct(m, n, k,
                             a, aRowStride, aColStride,
                             b, bRowStride, bColStride,
                             c, cRowStride, cColStride, false);

        }

        public static void NonCompactProduct(int m,
                                             int n,
                                             int k,
                                             sbyte transa,
                                             sbyte transb,
                                             DoubleComplexDataBlock a,
                                             int aRowStride,
                                             int aColStride,
                                             DoubleComplexDataBlock b,
                                             int bRowStride,
                                             int bColStride,
                                             DoubleComplexDataBlock c,
                                             int cRowStride,
                                             int cColStride,
                                             bool compact)
        {
            int am = m;
            int an = k;
            
            if ((transa == 'T') || (transa == 't'))
            {
                TransposeSizes(ref m, ref k, ref aRowStride, ref aColStride);
                am = k;
            }

            int bm = n;

            if ((transb == 'T') || (transb == 't'))
            {
                TransposeSizes(ref k, ref n, ref bRowStride, ref bColStride);
                bm = k;
            }

            int aIndex1;
            int bIndex1;
     
            for (int i = 0; i < am; i++)
            {
                aIndex1 = AdjustVectorOffset(k,
                                             aColStride,
                                             a.Offset + i*aRowStride);

                for (int j = 0; j < bm; j++)
                {
                    bIndex1 = AdjustVectorOffset(k,
                                                 bRowStride,
                                                 j*bColStride + b.Offset);
                       
                    // zdotu writes its result straight into the C element, overwriting it.
                    zdotu(ref c.Data[c.Offset +  i*cRowStride + j*cColStride],
                          ref an, 
                          ref a.Data[aIndex1], 
                          ref aColStride,
                          ref b.Data[bIndex1],
                          ref bRowStride);       
                }
            }
        }


        public static void ConjTransposeProduct(int m,
                                                int n,
                                                int k,
                                                DoubleComplexDataBlock a,
                                                int aRowStride,
                                                int aColStride,
                                                DoubleComplexDataBlock b,
                                                int bRowStride,
                                                int bColStride,
                                                DoubleComplexDataBlock c,
                                                int cRowStride,
                                                int cColStride,
                                                bool zeroC)
        {


            // For A^H * B, A is stored k x m. The strided branch walks column i of A along the row
            // stride as the conjugated operand.
            bool compact = IsCompactStride(k, aRowStride, aColStride)
                && IsCompactStride(k, bRowStride, bColStride)
                && IsCompactStride(m, cRowStride, cColStride);


            if (compact)
            {
                // MatrixA and matrixB are contiguous

                if (zeroC)
                {
                    Array.Clear(c.Data, c.Offset, m*n);
                }

                DoubleComplex alpha = new DoubleComplex(1, 0);
                DoubleComplex beta = new DoubleComplex(1, 0);

                sbyte transa = (sbyte) 'C';
                sbyte transb = (sbyte) 'N';

                zgemm(ref transa, 
                      ref transb, 
                      ref m, 
                      ref n, 
                      ref k,
                      ref alpha,
                      ref a.Data[a.Offset],
                      ref k,
                      ref b.Data[b.Offset],
                      ref k,
                      ref beta,
                      ref c.Data[c.Offset],
                      ref m);

            }
            else
            {
                int aIndex1;
                int bIndex1;

                for (int i = 0; i < m; i++)
                {
                    aIndex1 = AdjustVectorOffset(k,
                                                 aRowStride,
                                                 a.Offset + i*aColStride);

                    for (int j = 0; j < n; j++)
                    {
                        bIndex1 = AdjustVectorOffset(k,
                                                     bRowStride,
                                                     j*bColStride + b.Offset);

                        zdotc(ref c.Data[c.Offset + i*cRowStride + j*cColStride],
                              ref k, 
                              ref a.Data[aIndex1], 
                              ref aRowStride,
                              ref b.Data[bIndex1],
                              ref bRowStride);     
                    }
                }               
            }
        }

        public static void ConjTransposeProduct(int m,
                                                int n,
                                                int k,
                                                DoubleComplexDataBlock a,
                                                int aRowStride,
                                                int aColStride,
                                                DoubleComplexDataBlock b,
                                                int bRowStride,
                                                int bColStride,
                                                DoubleComplexDataBlock c,
                                                int cRowStride,
                                                int cColStride)
        {
            ConjTransposeProduct(m, n, k,
                                 a, aRowStride, aColStride,
                                 b, bRowStride, bColStride,
                                 c, cRowStride, cColStride, false);

        }

        // matrix-vector product
        public static void Product(int m,
                                    int n, 
                                    DoubleComplexDataBlock a, 
                                    int aRowStride,
                                    int aColStride,
                                    DoubleComplexDataBlock x, 
                                    int xStride,
                                    DoubleComplexDataBlock y, 
                                    int yStride)
        {
            int xOffset = AdjustVectorOffset(n, xStride, x.Offset);
            int yOffset = AdjustVectorOffset(n, yStride, y.Offset);

            // Both branches call the same zdotu routine, so compact storage gains no gemv path for
            // complex double.
            if (IsCompactStride(m, aRowStride, aColStride))
            {
                // matrixA is contiguous
                ProductUsingZdotu(m, n, 
                                  a, aRowStride, aColStride,
                                  x, xStride, 
                                  y, yStride); 
            }
            else
            {
                ProductUsingZdotu(m, n, 
                                  a, aRowStride, aColStride,
                                  x, xStride, 
                                  y, yStride);
            }
        }

        public static void ConjTransposeProduct(int m,
                                                int n, 
                                                DoubleComplexDataBlock a, 
                                                int aRowStride,
                                                int aColStride,
                                                DoubleComplexDataBlock x, 
                                                int xStride,
                                                DoubleComplexDataBlock y, 
                                                int yStride)
        {
            // For A^H x, x has m entries and y has n. In the strided branch yOffset is applied,
            // but in the gemv branch beta = 1 accumulates into y.
            int xOffset = AdjustVectorOffset(m, xStride, x.Offset);
            int yOffset = AdjustVectorOffset(m, yStride, y.Offset);


            if (IsCompactStride(m, aRowStride, aColStride))
            {
                // MatrixA is contiguous
                DoubleComplex alpha = new DoubleComplex(1, 0);
                DoubleComplex beta = new DoubleComplex(1, 0);
                sbyte trans = (sbyte)'C';

                zgemv(ref trans, 
                      ref m, 
                      ref n, 
                      ref alpha, 
                      ref a.Data[a.Offset], 
                      ref m,
                      ref x.Data[xOffset], 
                      ref xStride, 
                      ref beta, 
                      ref y.Data[yOffset], 
                      ref yStride);
            }
            else
            {
                int aIndex1;
                
                int yIndex = yOffset;
                for (int i = 0; i < n; i++)
                {
                    aIndex1 = AdjustVectorOffset(m,
                                                 aRowStride,
                                                 a.Offset + i*aColStride);

                    zdotc(ref y.Data[yIndex], 
                          ref m, 
                          ref a.Data[aIndex1],
                          ref aRowStride, 
                          ref x.Data[xOffset], 
                          ref xStride);       

                    yIndex += yStride;
                }
            }
        }

        public static int LUFactorization(int rows, 
                                          int cols,
                                          DoubleComplexDataBlock a,
                                          int[] ipvt)
        {
            int info = 0;

            zgetrf(ref rows, ref cols, 
                   ref a.Data[a.Offset], ref rows,
                   ref ipvt[0], ref info);

            AdjustIndicesDown(ipvt);

            return info;
        }

        public static int LUSolve(int n, 
                                  int nrhs,
                                  DoubleComplexDataBlock a,
                                  int lda,
                                  int[] ipvt,
                                  DoubleComplexDataBlock b,
                                  int ldb)
        {
            AdjustIndicesUp(ipvt);

            int info = 0;
            sbyte no = (sbyte) 'N';
            
            zgetrs(ref no, ref n, ref nrhs,
                   ref a.Data[a.Offset], ref lda,
                   ref ipvt[0], ref b.Data[b.Offset], ref ldb,
                   ref info);

            AdjustIndicesDown(ipvt);

            return info;
        }      
         public static int LUInverse(int n, 
                                    DoubleComplexDataBlock a,
                                    int lda,
                                    int[] ipvt)
        {

            AdjustIndicesUp(ipvt);

            // Compute workspace size with query call
            int lwork = -1;
            DoubleComplex[] work = new DoubleComplex[1];
            int info = 0;
                
            zgetri(ref n, 
                   ref a.Data[a.Offset], ref lda,
                   ref ipvt[0], ref work[0], 
                   ref lwork, ref info);        

            // For complex routines the workspace query returns the size in the real part of
            // work[0].
            lwork = (int) work[0].Real;
            work = new DoubleComplex[lwork];
                
            zgetri(ref n, 
                   ref a.Data[a.Offset], ref lda,
                   ref ipvt[0], ref work[0], 
                   ref lwork, ref info);    
                   
            AdjustIndicesDown(ipvt);  

            return info;
        }
           public static double LUCond(sbyte norm, 
                                    int n,                         
                                    double anorm,
                                    DoubleComplexDataBlock a,
                                    int lda)
        {
            // zgecon needs work of size 2n complex values and rwork of size 2n reals.
            DoubleComplex[] work = new DoubleComplex[2*n];
            double[] rwork = new double[2*n];

            double rcond = 0.0;
            int info = 0;

            zgecon(ref norm, 
                   ref n, 
                   ref a.Data[a.Offset],
                   ref lda, 
                   ref anorm, 
                   ref rcond, 
                   ref work[0], ref rwork[0], 
                   ref info);
        
            return rcond;
        }
        
          public static int LeastSquareCO(int m, 
                                        int n, 
                                        int nrhs, 
                                        DoubleComplexDataBlock a, 
                                        int lda, 
                                        DoubleComplexDataBlock b, 
                                        int ldb,
                                        int[] jpvt,
                                        double rcond)
        {
            int info = 0;
            int rank = 0;

            // Compute workspace size with query call
            int lwork = -1;
            DoubleComplex[] work = new DoubleComplex[1];
            // zgelsy needs rwork of length 2n. This array is allocated once and is used by both
            // the query call and the solve call.
            double[] rwork = new double[2*n];

            zgelsy(ref m, ref n, ref nrhs, 
                   ref a.Data[a.Offset], ref lda,
                   ref b.Data[b.Offset], ref ldb,
                   ref jpvt[0], ref rcond, ref rank, 
                   ref work[0], ref lwork, 
                   ref rwork[0], ref info);

            lwork = (int) work[0].Real;            

            // Allocate workspace, and compute solution
            work = new DoubleComplex[lwork]; 
            
            zgelsy(ref m, ref n, ref nrhs, 
                   ref a.Data[a.Offset], ref lda,
                   ref b.Data[b.Offset], ref ldb,
                   ref jpvt[0], ref rcond, ref rank, 
                   ref work[0], ref lwork, 
                   ref rwork[0], ref info);

            AdjustIndicesDown(jpvt);
            
             if (info == 0)
            {
                return rank;
            }
            else
            {
                return info;
            }        

        }
        
         public static void SolveTriSystem(sbyte uplo,
                                           sbyte transa,
                                           int m,
                                           int n,
                                           DoubleComplexDataBlock a,
                                           int lda,
                                           DoubleComplexDataBlock b,
                                           int ldb)
        {   

            DoubleComplex alpha = new DoubleComplex(1, 0);
            sbyte side = (sbyte)'L';
            sbyte diag = (sbyte)'N';
            ztrsm(ref side, 
                    ref uplo, 
                    ref transa, 
                    ref diag, 
                    ref m, 
                    ref n,
                    ref alpha, 
                    ref a.Data[a.Offset], 
                    ref lda,
                    ref b.Data[b.Offset], 
                    ref ldb);
                    
        }
                    

        #endregion
        #region Float Complex Specialization
            
        public static void Copy(int rows,
                                int cols,
                                FloatComplexDataBlock AData,
                                int ARowOffset,
                                int AColOffset,
                                int ARowStride,
                                int AColStride,
                                FloatComplexDataBlock BData,
                                int BRowOffset,
                                int BColOffset,
                                int BRowStride,
                                int BColStride)
        {
            int count = rows;
            int ax;
            int bx;
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset + ARowOffset
                                            + AColOffset + k*AColStride);
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset + BRowOffset
                                            + BColOffset + k*BColStride);

                ccopy(ref count,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref BData.Data[bx],
                      ref BRowStride);
            }
        }

        public static void Copy(int rows,
                                int cols,
                                FloatComplexDataBlock AData,
                                int ARowStride,
                                int AColStride,
                                FloatComplexDataBlock BData,
                                int BRowStride,
                                int BColStride)
        {
            int count = rows;
            
            int ax;
            int bx;
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset 
                                            + k*AColStride);
                                        
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                         BData.Offset
                                            + k*BColStride);

                ccopy(ref count,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref BData.Data[bx],
                      ref BRowStride);
            }
        }


        public static void Add(int rows,
                               int cols,
                               FloatComplexDataBlock AData,
                               int ARowStride,
                               int AColStride,
                               FloatComplexDataBlock BData,
                               int BRowStride,
                               int BColStride)
        {
            FloatComplex one = new FloatComplex(1,0);
            int count = rows;
            int ax;
            int bx;
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset + k*AColStride);
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset + k*BColStride);

                caxpy(ref count, 
                      ref one,
                      ref AData.Data[ax], 
                      ref ARowStride,
                      ref BData.Data[bx], 
                      ref BRowStride);
            }
        }


        public static void Subtract(int rows, 
                                    int cols,
                                    FloatComplexDataBlock AData,
                                    int ARowStride,
                                    int AColStride,
                                    FloatComplexDataBlock BData,
                                    int BRowStride,
                                    int BColStride)
        {
            FloatComplex negOne = new FloatComplex(-1,0);
            int count = rows;

            int ax;
            int bx;
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset
                                            + k*AColStride);
                                            
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset 
                                            + k*BColStride);
                                        
                caxpy(ref count, 
                      ref negOne,
                      ref BData.Data[bx], 
                      ref BRowStride,
                      ref AData.Data[ax], 
                      ref ARowStride);
                                        
            }
        }


        public static void Multiply(int rows,
                                    int cols,
                                    FloatComplexDataBlock AData,
                                    int ARowStride,
                                    int AColStride,
                                    FloatComplexDataBlock BData,
                                    int BRowStride,
                                    int BColStride)
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    BData[i*BRowStride + j*BColStride] 
                        *= AData[i*ARowStride + j*AColStride];
                }
            }
        }
        public static void Divide(int rows,
                                  int cols,
                                  FloatComplexDataBlock AData,
                                  int ARowStride,
                                  int AColStride,
                                  FloatComplexDataBlock BData,
                                  int BRowStride,
                                  int BColStride)
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    AData[i*ARowStride + j*AColStride] 
                        /= BData[i*BRowStride + j*BColStride];
                }
            }
        }


        public static void Add(int rows,
                               int cols,
                               FloatComplexDataBlock AData,
                               int ARowStride,
                               int AColStride,
                               FloatComplexDataBlock BData,
                               int BRowStride,
                               int BColStride,
                               FloatComplexDataBlock CData,
                               int CRowStride,
                               int CColStride)
        {
            FloatComplex one = new FloatComplex(1,0);
            int count = rows;

            int ax;
            int bx;
            int cx;

            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                       AData.Offset 
                                            + k*AColStride);
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset 
                                            + k*BColStride);
                                         
                cx = AdjustVectorOffset(count,
                                        CRowStride,
                                        CData.Offset 
                                            + k*CColStride);

                ccopy(ref count,
                      ref BData.Data[bx],
                      ref BRowStride,
                      ref CData.Data[cx],
                      ref CRowStride);

                caxpy(ref count,
                      ref one,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref CData.Data[cx],
                      ref CRowStride);
            }
        }

        public static void Subtract(int rows, 
                                    int cols,
                                    FloatComplexDataBlock AData,
                                    int ARowStride,
                                    int AColStride,
                                    FloatComplexDataBlock BData,
                                    int BRowStride,
                                    int BColStride,
                                    FloatComplexDataBlock CData,
                                    int CRowStride,
                                    int CColStride)
        {
            FloatComplex negOne = new FloatComplex(-1,0);
            int count = rows;

            int ax;
            int bx;
            int cx;

            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset
                                            + k*AColStride);
                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset 
                                            + k*BColStride);
                cx = AdjustVectorOffset(count,
                                        CRowStride,
                                        CData.Offset
                                            + k*CColStride);

                ccopy(ref count,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref CData.Data[cx],
                      ref CRowStride);

                caxpy(ref count, 
                      ref negOne,
                      ref BData.Data[bx], 
                      ref BRowStride,
                      ref CData.Data[cx], 
                      ref CRowStride);
            }
        }

        public static void Multiply(int rows,
                                    int cols,
                                    FloatComplexDataBlock AData,
                                    int ARowStride,
                                    int AColStride,
                                    FloatComplexDataBlock BData,
                                    int BRowStride,
                                    int BColStride,
                                    FloatComplexDataBlock CData,
                                    int CRowStride,
                                    int CColStride)
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    CData[i*CRowStride + j*CColStride]
                        = BData[i*BRowStride + j*BColStride]
                        * AData[i*ARowStride + j*AColStride];
                }
            }
        }

        public static void Divide(int rows,
                                  int cols,
                                  FloatComplexDataBlock AData,
                                  int ARowStride,
                                  int AColStride,
                                  FloatComplexDataBlock BData,
                                  int BRowStride,
                                  int BColStride,
                                  FloatComplexDataBlock CData,
                                  int CRowStride,
                                  int CColStride)
        {
            for (int i = 0; i < rows; i ++)
            {
                for (int j = 0; j < cols; j++)
                {
                    CData[i*CRowStride + j*CColStride]
                        = AData[i*ARowStride + j*AColStride]
                        / BData[i*BRowStride + j*BColStride];
                }
            }
        }

        // matrix-scalar multiply
        public static void Scale(int rows, 
                                 int cols, 
                                 FloatComplex a,
                                 FloatComplexDataBlock AData,
                                 int ARowStride,
                                 int AColStride)
        {
            int count = rows;
            int ax;
            
            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset 
                                            + k*AColStride);
                
                cscal(ref count, 
                      ref a, 
                      ref AData.Data[ax], 
                      ref ARowStride);
              
            }
        }

        public static void Scale(int rows, 
                                 int cols, 
                                 FloatComplex a,
                                 FloatComplexDataBlock AData,
                                 int ARowStride,
                                 int AColStride,
                                 FloatComplexDataBlock BData,
                                 int BRowStride,
                                 int BColStride)
        {

            int count = rows;

            int ax;
            int bx;

            for (int k = 0; k < cols; k++)
            {
                ax = AdjustVectorOffset(count,
                                        ARowStride,
                                        AData.Offset 
                                            + k*AColStride);

                bx = AdjustVectorOffset(count,
                                        BRowStride,
                                        BData.Offset 
                                            + k*BColStride);
                                        
                ccopy(ref count,
                      ref AData.Data[ax],
                      ref ARowStride,
                      ref BData.Data[bx],
                      ref BRowStride);
                
                cscal(ref count, 
                      ref a, 
                      ref BData.Data[bx], 
                      ref BRowStride);
              
            }
        }

        // matrix-matrix product:  C = A*B, 
        // where A is m-by-k, B is k-by-n, and C is m-by-n

        public static void Product(int m,
                                   int n,
                                   int k,
                                   FloatComplexDataBlock a,
                                   int aRowStride,
                                   int aColStride,
                                   FloatComplexDataBlock b,
                                   int bRowStride,
                                   int bColStride,
                                   FloatComplexDataBlock c,
                                   int cRowStride,
                                   int cColStride,
                                   bool zeroC)
        {
            sbyte transa = (sbyte) 'N';
            sbyte transb = (sbyte) 'N';


            bool compact = IsCompactStride(m, aRowStride, aColStride)
                && IsCompactStride(k, bRowStride, bColStride)
                && IsCompactStride(m, cRowStride, cColStride);

            if (compact)
            {


                if (zeroC)
                {
                    Array.Clear(c.Data, c.Offset, m*n);
                }

                FloatComplex alpha = new FloatComplex(1, 0);
                FloatComplex beta = new FloatComplex(1, 0);

                cgemm(ref transa, 
                      ref transb, 
                      ref m, 
                      ref n, 
                      ref k,
                      ref alpha,
                      ref a.Data[a.Offset],
                      ref m,
                      ref b.Data[b.Offset],
                      ref k,
                      ref beta,
                      ref c.Data[c.Offset],
                      ref m);
            }
            else
            {
                NonCompactProduct(m,
                                  n,
                                  k,
                                  transa,
                                  transb,
                                  a,
                                  aRowStride,
                                  aColStride,
                                  b,
                                  bRowStride,
                                  bColStride,
                                  c,
                                  cRowStride,
                                  cColStride,
                                  compact);
            }

        }

        public static void Product(int m,
                                   int n,
                                   int k,
                                   FloatComplexDataBlock a,
                                   int aRowStride,
                                   int aColStride,
                                   FloatComplexDataBlock b,
                                   int bRowStride,
                                   int bColStride,
                                   FloatComplexDataBlock c,
                                   int cRowStride,
                                   int cColStride)
        {
            Product(m, n, k, 
                    a, aRowStride, aColStride,
                    b, bRowStride, bColStride,
                    c, cRowStride, cColStride, false);
                   
        }

        public static void TransposeProduct(int m,
                                            int n,
                                            int k,
                                            FloatComplexDataBlock a,
                                            int aRowStride,
                                            int aColStride,
                                            FloatComplexDataBlock b,
                                            int bRowStride,
                                            int bColStride,
                                            FloatComplexDataBlock c,
                                            int cRowStride,
                                            int cColStride,
                                            bool zeroC)
        {
            sbyte transa = (sbyte) 'T';
            sbyte transb = (sbyte) 'N';


            bool compact = IsCompactStride(k, aRowStride, aColStride)
                && IsCompactStride(k, bRowStride, bColStride)
                && IsCompactStride(m, cRowStride, cColStride);

            if (compact)
            {
                if (zeroC)
                {
                    Array.Clear(c.Data, c.Offset, m*n);
                }

                FloatComplex alpha = new FloatComplex(1, 0);
                FloatComplex beta = new FloatComplex(1, 0);

                cgemm(ref transa, 
                      ref transb, 
                      ref m, 
                      ref n, 
                      ref k,
                      ref alpha,
                      ref a.Data[a.Offset],
                      ref k,
                      ref b.Data[b.Offset],
                      ref k,
                      ref beta,
                      ref c.Data[c.Offset],
                      ref m);
            }
            else
            {
                NonCompactProduct(m,
                                  n,
                                  k,
                                  transa,
                                  transb,
                                  a,
                                  aRowStride,
                                  aColStride,
                                  b,
                                  bRowStride,
                                  bColStride,
                                  c,
                                  cRowStride,
                                  cColStride,
                                  compact);
            }
        }

        public static void TransposeProduct(int m,
                                            int n,
                                            int k,
                                            FloatComplexDataBlock a,
                                            int aRowStride,
                                            int aColStride,
                                            FloatComplexDataBlock b,
                                            int bRowStride,
                                            int bColStride,
                                            FloatComplexDataBlock c,
                                            int cRowStride,
                                            int cColStride)
        {
            TransposeProduct(m, n, k,
                             a, aRowStride, aColStride,
                             b, bRowStride, bColStride,
                             c, cRowStride, cColStride, false);

        }

        public static void NonCompactProduct(int m,
                                             int n,
                                             int k,
                                             sbyte transa,
                                             sbyte transb,
                                             FloatComplexDataBlock a,
                                             int aRowStride,
                                             int aColStride,
                                             FloatComplexDataBlock b,
                                             int bRowStride,
                                             int bColStride,
                                             FloatComplexDataBlock c,
                                             int cRowStride,
                                             int cColStride,
                                             bool compact)
        {
            int am = m;
            int an = k;
            
            if ((transa == 'T') || (transa == 't'))
            {
                TransposeSizes(ref m, ref k, ref aRowStride, ref aColStride);
                am = k;
            }

            int bm = n;

            if ((transb == 'T') || (transb == 't'))
            {
                TransposeSizes(ref k, ref n, ref bRowStride, ref bColStride);
                bm = k;
            }

            int aIndex1;
            int bIndex1;
     
            for (int i = 0; i < am; i++)
            {
                aIndex1 = AdjustVectorOffset(k,
                                             aColStride,
                                             a.Offset + i*aRowStride);

                for (int j = 0; j < bm; j++)
                {
                    bIndex1 = AdjustVectorOffset(k,
                                                 bRowStride,
                                                 j*bColStride + b.Offset);
                       
                    cdotu(ref c.Data[c.Offset +  i*cRowStride + j*cColStride],
                          ref an, 
                          ref a.Data[aIndex1], 
                          ref aColStride,
                          ref b.Data[bIndex1],
                          ref bRowStride);       
                }
            }
        }


        public static void ConjTransposeProduct(int m,
                                                int n,
                                                int k,
                                                FloatComplexDataBlock a,
                                                int aRowStride,
                                                int aColStride,
                                                FloatComplexDataBlock b,
                                                int bRowStride,
                                                int bColStride,
                                                FloatComplexDataBlock c,
                                                int cRowStride,
                                                int cColStride,
                                                bool zeroC)
        {


            bool compact = IsCompactStride(k, aRowStride, aColStride)
                && IsCompactStride(k, bRowStride, bColStride)
                && IsCompactStride(m, cRowStride, cColStride);


            if (compact)
            {
                // MatrixA and matrixB are contiguous

                if (zeroC)
                {
                    Array.Clear(c.Data, c.Offset, m*n);
                }

                FloatComplex alpha = new FloatComplex(1, 0);
                FloatComplex beta = new FloatComplex(1, 0);

                sbyte transa = (sbyte) 'C';
                sbyte transb = (sbyte) 'N';

                cgemm(ref transa, 
                      ref transb, 
                      ref m, 
                      ref n, 
                      ref k,
                      ref alpha,
                      ref a.Data[a.Offset],
                      ref k,
                      ref b.Data[b.Offset],
                      ref k,
                      ref beta,
                      ref c.Data[c.Offset],
                      ref m);

            }
            else
            {
                int aIndex1;
                int bIndex1;

                for (int i = 0; i < m; i++)
                {
                    aIndex1 = AdjustVectorOffset(k,
                                                 aRowStride,
                                                 a.Offset + i*aColStride);

                    for (int j = 0; j < n; j++)
                    {
                        bIndex1 = AdjustVectorOffset(k,
                                                     bRowStride,
                                                     j*bColStride + b.Offset);

                        cdotc(ref c.Data[c.Offset + i*cRowStride + j*cColStride],
                              ref k, 
                              ref a.Data[aIndex1], 
                              ref aRowStride,
                              ref b.Data[bIndex1],
                              ref bRowStride);     
                    }
                }               
            }
        }

        public static void ConjTransposeProduct(int m,
                                                int n,
                                                int k,
                                                FloatComplexDataBlock a,
                                                int aRowStride,
                                                int aColStride,
                                                FloatComplexDataBlock b,
                                                int bRowStride,
                                                int bColStride,
                                                FloatComplexDataBlock c,
                                                int cRowStride,
                                                int cColStride)
        {
            ConjTransposeProduct(m, n, k,
                                 a, aRowStride, aColStride,
                                 b, bRowStride, bColStride,
                                 c, cRowStride, cColStride, false);

        }

        // matrix-vector product
        public static void Product(int m,
                                    int n, 
                                    FloatComplexDataBlock a, 
                                    int aRowStride,
                                    int aColStride,
                                    FloatComplexDataBlock x, 
                                    int xStride,
                                    FloatComplexDataBlock y, 
                                    int yStride)
        {
            int xOffset = AdjustVectorOffset(n, xStride, x.Offset);
            int yOffset = AdjustVectorOffset(n, yStride, y.Offset);

            if (IsCompactStride(m, aRowStride, aColStride))
            {
                // matrixA is contiguous
                ProductUsingCdotu(m, n, 
                                  a, aRowStride, aColStride,
                                  x, xStride, 
                                  y, yStride); 
            }
            else
            {
                ProductUsingCdotu(m, n, 
                                  a, aRowStride, aColStride,
                                  x, xStride, 
                                  y, yStride);
            }
        }

        public static void ConjTransposeProduct(int m,
                                                int n, 
                                                FloatComplexDataBlock a, 
                                                int aRowStride,
                                                int aColStride,
                                                FloatComplexDataBlock x, 
                                                int xStride,
                                                FloatComplexDataBlock y, 
                                                int yStride)
        {
            int xOffset = AdjustVectorOffset(m, xStride, x.Offset);
            int yOffset = AdjustVectorOffset(m, yStride, y.Offset);


            if (IsCompactStride(m, aRowStride, aColStride))
            {
                // MatrixA is contiguous
                int yIndex = 0;
                // Both branches of this method are identical. val is passed as the result slot, so
                // its preloaded y value is overwritten, not added to.
                FloatComplex val;
                int ax;
                for (int i = 0; i < n; i++)
                {
                    val = y[yIndex];
                    ax = AdjustVectorOffset(m,
                                            aRowStride,
                                            a.Offset + i*aColStride);
                    cdotc(ref val,           
                          ref m,
                          ref a.Data[ax], 
                          ref aRowStride,
                          ref x.Data[xOffset], 
                          ref xStride);
                    y[yIndex] = val;

                    yIndex += yStride;
                }
            }
            else
            {
                int aIndex1;
                int yIndex = 0;

                FloatComplex val;
                for (int i = 0; i < n; i++)
                {
                    val = y[yIndex];

                    aIndex1 = AdjustVectorOffset(m,
                                                 aRowStride,
                                                 a.Offset + i*aColStride);

                    cdotc(ref val, 
                          ref m, 
                          ref a.Data[aIndex1],
                          ref aRowStride, 
                          ref x.Data[xOffset], 
                          ref xStride);       

                    y[yIndex] = val;

                    yIndex += yStride;
                }
            }
        }

        public static int LUFactorization(int rows, 
                                          int cols,
                                          FloatComplexDataBlock a,
                                          int[] ipvt)
        {
            int info = 0;

            cgetrf(ref rows, ref cols, 
                   ref a.Data[a.Offset], ref rows,
                   ref ipvt[0], ref info);

            AdjustIndicesDown(ipvt);

            return info;
        }

        public static int LUSolve(int n, 
                                  int nrhs,
                                  FloatComplexDataBlock a,
                                  int lda,
                                  int[] ipvt,
                                  FloatComplexDataBlock b,
                                  int ldb)
        {
            AdjustIndicesUp(ipvt);

            int info = 0;
            sbyte no = (sbyte) 'N';
            
            cgetrs(ref no, ref n, ref nrhs,
                   ref a.Data[a.Offset], ref lda,
                   ref ipvt[0], ref b.Data[b.Offset], ref ldb,
                   ref info);

            AdjustIndicesDown(ipvt);

            return info;
        }      
        public static int LUInverse(int n, 
                                    FloatComplexDataBlock a,
                                    int lda,
                                    int[] ipvt)
        {

            AdjustIndicesUp(ipvt);

            // Compute workspace size with query call
            int lwork = -1;
            FloatComplex[] work = new FloatComplex[1];
            int info = 0;
                
            cgetri(ref n, 
                   ref a.Data[a.Offset], ref lda,
                   ref ipvt[0], ref work[0], 
                   ref lwork, ref info);        

            lwork = (int) work[0].Real;
            work = new FloatComplex[lwork];
                
            cgetri(ref n, 
                   ref a.Data[a.Offset], ref lda,
                   ref ipvt[0], ref work[0], 
                   ref lwork, ref info);    
                   
            AdjustIndicesDown(ipvt);  

            return info;
        }
        public static float LUCond(sbyte norm, 
                                    int n,                         
                                    float anorm,
                                    FloatComplexDataBlock a,
                                    int lda)
        {
            FloatComplex[] work = new FloatComplex[2*n];
            float[] rwork = new float[2*n];

            float rcond = 0.0f;
            int info = 0;

            cgecon(ref norm, 
                   ref n, 
                   ref a.Data[a.Offset],
                   ref lda, 
                   ref anorm, 
                   ref rcond, 
                   ref work[0], ref rwork[0], 
                   ref info);
        
            return rcond;
        }

        
        public static int LeastSquareCO(int m, 
                                        int n, 
                                        int nrhs, 
                                        FloatComplexDataBlock a, 
                                        int lda, 
                                        FloatComplexDataBlock b, 
                                        int ldb,
                                        int[] jpvt,
                                        float rcond)
        {
            int info = 0;
            int rank = 0;

            // Compute workspace size with query call
            int lwork = -1;
            FloatComplex[] work = new FloatComplex[1];
            float[] rwork = new float[2*n];

            cgelsy(ref m, ref n, ref nrhs, 
                   ref a.Data[a.Offset], ref lda,
                   ref b.Data[b.Offset], ref ldb,
                   ref jpvt[0], ref rcond, ref rank, 
                   ref work[0], ref lwork, 
                   ref rwork[0], ref info);

            lwork = (int) work[0].Real;            

            // Allocate workspace, and compute solution
            work = new FloatComplex[lwork]; 
            
            cgelsy(ref m, ref n, ref nrhs, 
                   ref a.Data[a.Offset], ref lda,
                   ref b.Data[b.Offset], ref ldb,
                   ref jpvt[0], ref rcond, ref rank, 
                   ref work[0], ref lwork, 
                   ref rwork[0], ref info);

            AdjustIndicesDown(jpvt);
            
             if (info == 0)
            {
                return rank;
            }
            else
            {
                return info;
            }        

        }
        
         public static void SolveTriSystem(sbyte uplo,
                                           sbyte transa,
                                           int m,
                                           int n,
                                           FloatComplexDataBlock a,
                                           int lda,
                                           FloatComplexDataBlock b,
                                           int ldb)
        {   

            FloatComplex alpha = new FloatComplex(1, 0);
            sbyte side = (sbyte)'L';
            sbyte diag = (sbyte)'N';
            ctrsm(ref side, 
                    ref uplo, 
                    ref transa, 
                    ref diag, 
                    ref m, 
                    ref n,
                    ref alpha, 
                    ref a.Data[a.Offset], 
                    ref lda,
                    ref b.Data[b.Offset], 
                    ref ldb);
                    
        }

        #endregion

        #endregion // Matrix-matrix routines

        //
        // Utility functions
        //
        
        // computes the Frobenius norm of a matrix A
        public static double FrobNorm(int m,
                                      int n,
                                      int lda,
                                      DoubleDataBlock a)
        {

            sbyte norm = (sbyte) 'F';
            // dlange does not touch work for 'F', so a single scalar is enough.
            double work = 0.0;  // not referenced for the Frobenius norm

            double result = 0.0;

            dlange(ref result, ref norm, ref m, ref n,
                   ref a.Data[a.Offset], ref lda, ref work);

            return result;
        }

        /// <summary>
        /// Maps a BLAS-style strided vector to the array index of its lowest-addressed element.
        /// With a negative increment BLAS walks backwards from the far end, so the reference passed
        /// to native code must point at element n-1 of the logical vector. Example: n = 4, inc =
        /// -2, offset = 10 gives 10 + 3*(-2) = 4. With inc &gt;= 0 the offset comes back unchanged.
        /// </summary>
        public static int AdjustVectorOffset(int n, int inc, int offset)
        {
            if (inc < 0)
            {
                return offset + (n - 1)*inc;
            }
            else
            {
                return offset;
            }        
        }
        
        /// <summary>
        /// Converts pivot indices from the native 1-based convention to 0-based C# indices in
        /// place. It covers the whole array, not only the entries the factorization wrote.
        /// </summary>
        public static void AdjustIndicesDown(int[] indices)
        {
            for (int i = 0; i < indices.Length; i++)
            {
                indices[i]--;
            }
        }

        /// <summary>
        /// Converts pivot indices back to 1-based before they are handed to a native routine that
        /// reads them. Every caller pairs this with AdjustIndicesDown afterwards, so the caller's
        /// array ends up 0-based again.
        /// </summary>
        public static void AdjustIndicesUp(int[] indices)
        {
            for (int i = 0; i < indices.Length; i++)
            {
                indices[i]++;
            }
        }

        public DotNetBlas()
        {
        }
        /// <summary>
        /// Strided sum of squared deviations over a raw array using the same one-pass formula. The
        /// ref modifier does not reassign data.
        /// </summary>
        private static double SumOfSquares(int n,
                                         ref double[] data,
                                         int stride)
        {
            double sum = 0.0;
            double sum2 = 0.0;

            int curIndex = 0;
            double data2;
            int i;
            for (i = 0; i < n; i++)
            {
                data2 = data[curIndex];
                sum2 += data2;
                sum += (data2 * data2);

                curIndex += stride;
            }

            return sum - (sum2 * sum2 / (double) n);
        }

        /// <summary>
        /// A matrix counts as compact only when it is column-major with unit row stride and a
        /// column stride equal to the row count. This is exactly the layout BLAS reads when the
        /// leading dimension equals the row count, and callers then pass the row count as lda.
        /// Example: a 3x4 matrix is compact for strides (1, 3) but not for (1, 5) or (4, 1).
        /// </summary>
        private static bool IsCompactStride(int numRows,
                                            int rowStride,
                                            int colStride)
        {
            return (rowStride == 1) && (colStride == numRows);
        }

        /// <summary>
        /// Computes y[i] = row i of A dotted with x, one zdotu call per row, for any row and column
        /// stride. The dot product overwrites y[i]; nothing is accumulated into the old value of y.
        /// </summary>
        private static void ProductUsingZdotu(int m,
                                              int n, 
                                              DoubleComplexDataBlock a, 
                                              int aRowStride,
                                              int aColStride,
                                              DoubleComplexDataBlock x, 
                                              int xStride,
                                              DoubleComplexDataBlock y, 
                                              int yStride)
        {
            // The offset computed for y is discarded, so y is always indexed from 0 with yStride
            // through the block indexer.
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            AdjustVectorOffset( n, yStride, y.Offset );

            int aIndex1;
            
            int yIndex = 0;
            for (int i = 0; i < m; i++)
            {
                DoubleComplex val = y[yIndex];

                aIndex1 = AdjustVectorOffset(n,
                                             aColStride,
                                             a.Offset + i*aRowStride);

                zdotu(ref val, 
                      ref n, 
                      ref a.Data[aIndex1],
                      ref aColStride, 
                      ref x.Data[xOffset], 
                      ref xStride); 

                y[yIndex] = val;

                yIndex += yStride;
            }
        }

        /// <summary>
        /// Swaps the dimensions and the strides together so that a transposed operand can be walked
        /// as if it were untransposed. Swapping only one of the pairs would index the wrong
        /// elements.
        /// </summary>
        private static void TransposeSizes(ref int rows,
                                           ref int cols,
                                           ref int rowStride,
                                           ref int colStride)
        {
            int stmp;

            stmp = rows;
            rows = cols;
            cols = stmp;

            stmp = rowStride;
            rowStride = colStride;
            colStride = stmp;
        }

        /// <summary>
        /// Single-precision counterpart of ProductUsingZdotu: each y[i] is replaced by row i of A
        /// dotted with x through cdotu.
        /// </summary>
        private static void ProductUsingCdotu(int m,
                                              int n, 
                                              FloatComplexDataBlock a, 
                                              int aRowStride,
                                              int aColStride,
                                              FloatComplexDataBlock x, 
                                              int xStride,
                                              FloatComplexDataBlock y, 
                                              int yStride)
        {
            int xOffset = AdjustVectorOffset( n, xStride, x.Offset );
            AdjustVectorOffset( n, yStride, y.Offset );

            int aIndex1;
            
            int yIndex = 0;
            for (int i = 0; i < m; i++)
            {
                FloatComplex val = y[yIndex];
                aIndex1 = AdjustVectorOffset(n,
                                             aColStride,
                                             a.Offset + i*aRowStride);

                cdotu(ref val, 
                      ref n, 
                      ref a.Data[aIndex1],
                      ref aColStride, 
                      ref x.Data[xOffset], 
                      ref xStride); 

                y[yIndex] = val;

                yIndex += yStride;
            }
        }
    }
}
