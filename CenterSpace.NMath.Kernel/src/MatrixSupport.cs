namespace CenterSpace.NMath.Kernel;

using System;
using System.Runtime.InteropServices;
using CenterSpace.NMath.Core;

public class MatrixSupport
{
    public const double epsilon = 1e-09;
    private const string NMATH_LAPACK_DLL = "nmath_lapack_ce.dll";
    /// <summary>
    /// This is the per-row or per-column workspace factor for the complex unmqr wrappers. Changing
    /// it changes how much scratch they allocate. It is mutable and static, so any change affects
    /// every caller in the process.
    /// </summary>
    private static int BLOCKSIZE = 64;

    // The DLL import function is being renamed to 'caxpy'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "caxpy_")]
    private static extern int caxpy(ref int n, ref FloatComplex ca, ref FloatComplex cx, ref int incx, ref FloatComplex cy, ref int incy);

    // The DLL import function is being renamed to 'cdotu'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cdotu_")]
    private static extern void cdotu(ref FloatComplex ret_val, ref int n, ref FloatComplex cx, ref int incx, ref FloatComplex cy, ref int incy);

    // The DLL import function is being renamed to 'cgbcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cgbcon_")]
    private static extern int cgbcon(ref sbyte norm, ref int n, ref int kl, ref int ku, ref FloatComplex ab, ref int ldab, ref int ipiv, ref float anorm, ref float rcond, ref FloatComplex work, ref float rwork, ref int info);

    // The DLL import function is being renamed to 'cgbmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cgbmv_")]
    private static extern int cgbmv(ref sbyte trans, ref int m, ref int n, ref int kl, ref int ku, ref FloatComplex alpha, ref FloatComplex a, ref int lda, ref FloatComplex x, ref int incx, ref FloatComplex beta, ref FloatComplex y, ref int incy);

    // The DLL import function is being renamed to 'cgbtrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cgbtrf_")]
    private static extern int cgbtrf(ref int m, ref int n, ref int kl, ref int ku, ref FloatComplex ab, ref int ldab, ref int ipiv, ref int info);

    // The DLL import function is being renamed to 'cgbtrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cgbtrs_")]
    private static extern int cgbtrs(ref sbyte trans, ref int n, ref int kl, ref int ku, ref int nrhs, ref FloatComplex ab, ref int ldab, ref int ipiv, ref FloatComplex b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'cgebak'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cgebak_")]
    private static extern int cgebak(ref sbyte job, ref sbyte side, ref int n, ref int ilo, ref int ihi, ref float scale, ref int m, ref FloatComplex v, ref int ldv, ref int info);

    // The DLL import function is being renamed to 'cgeevx'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cgeevx_")]
    private static extern int cgeevx(ref sbyte balanc, ref sbyte jobvl, ref sbyte jobvr, ref sbyte sense, ref int n, ref FloatComplex a, ref int lda, ref FloatComplex w, ref FloatComplex vl, ref int ldvl, ref FloatComplex vr, ref int ldvr, ref int ilo, ref int ihi, ref float scale, ref float abnrm, ref float rconde, ref float rcondv, ref FloatComplex work, ref int lwork, ref float rwork, ref int info);

    // The DLL import function is being renamed to 'cgeqp3'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cgeqp3_")]
    private static extern int cgeqp3(ref int m, ref int n, ref FloatComplex a, ref int lda, ref int jpvt, ref FloatComplex tau, ref FloatComplex work, ref int lwork, ref float rwork, ref int info);

    // The DLL import function is being renamed to 'cgeqrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cgeqrf_")]
    private static extern int cgeqrf(ref int m, ref int n, ref FloatComplex a, ref int lda, ref FloatComplex tau, ref FloatComplex work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'cgesdd'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cgesdd_")]
    private static extern int cgesdd(ref sbyte jobz, ref int m, ref int n, ref FloatComplex a, ref int lda, ref float s, ref FloatComplex u, ref int ldu, ref FloatComplex vt, ref int ldvt, ref FloatComplex work, ref int lwork, ref float rwork, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'cgesvd'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cgesvd_")]
    private static extern int cgesvd(ref sbyte jobu, ref sbyte jobvt, ref int m, ref int n, ref FloatComplex a, ref int lda, ref float s, ref FloatComplex u, ref int ldu, ref FloatComplex vt, ref int ldvt, ref FloatComplex work, ref int lwork, ref float rwork, ref int info);

    // The DLL import function is being renamed to 'cgtcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cgtcon_")]
    private static extern int cgtcon(ref sbyte norm, ref int n, ref FloatComplex dl, ref FloatComplex d__, ref FloatComplex du, ref FloatComplex du2, ref int ipiv, ref float anorm, ref float rcond, ref FloatComplex work, ref int info);

    // The DLL import function is being renamed to 'cgttrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cgttrf_")]
    private static extern int cgttrf(ref int n, ref FloatComplex dl, ref FloatComplex d__, ref FloatComplex du, ref FloatComplex du2, ref int ipiv, ref int info);

    // The DLL import function is being renamed to 'cgttrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cgttrs_")]
    private static extern int cgttrs(ref sbyte trans, ref int n, ref int nrhs, ref FloatComplex dl, ref FloatComplex d__, ref FloatComplex du, ref FloatComplex du2, ref int ipiv, ref FloatComplex b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'chbmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "chbmv_")]
    private static extern int chbmv(ref sbyte uplo, ref int n, ref int k, ref FloatComplex alpha, ref FloatComplex a, ref int lda, ref FloatComplex x, ref int incx, ref FloatComplex beta, ref FloatComplex y, ref int incy);

    // The DLL import function is being renamed to 'chpcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "chpcon_")]
    private static extern int chpcon(ref sbyte uplo, ref int n, ref FloatComplex ap, ref int ipiv, ref float anorm, ref float rcond, ref FloatComplex work, ref int info);

    // The DLL import function is being renamed to 'chpevx'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "chpevx_")]
    private static extern int chpevx(ref sbyte jobz, ref sbyte range, ref sbyte uplo, ref int n, ref FloatComplex ap, ref float vl, ref float vu, ref int il, ref int iu, ref float abstol, ref int m, ref float w, ref FloatComplex z__, ref int ldz, ref FloatComplex work, ref float rwork, ref int iwork, ref int ifail, ref int info);

    // The DLL import function is being renamed to 'chpmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "chpmv_")]
    private static extern int chpmv(ref sbyte uplo, ref int n, ref FloatComplex alpha, ref FloatComplex ap, ref FloatComplex x, ref int incx, ref FloatComplex beta, ref FloatComplex y, ref int incy);

    // The DLL import function is being renamed to 'chptrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "chptrf_")]
    private static extern int chptrf(ref sbyte uplo, ref int n, ref FloatComplex ap, ref int ipiv, ref int info);

    // The DLL import function is being renamed to 'chptri'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "chptri_")]
    private static extern int chptri(ref sbyte uplo, ref int n, ref FloatComplex ap, ref int ipiv, ref FloatComplex work, ref int info);

    // The DLL import function is being renamed to 'chptrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "chptrs_")]
    private static extern int chptrs(ref sbyte uplo, ref int n, ref int nrhs, ref FloatComplex ap, ref int ipiv, ref FloatComplex b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'cpbcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cpbcon_")]
    private static extern int cpbcon(ref sbyte uplo, ref int n, ref int kd, ref FloatComplex ab, ref int ldab, ref float anorm, ref float rcond, ref FloatComplex work, ref float rwork, ref int info);

    // The DLL import function is being renamed to 'cpbtrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cpbtrf_")]
    private static extern int cpbtrf(ref sbyte uplo, ref int n, ref int kd, ref FloatComplex ab, ref int ldab, ref int info);

    // The DLL import function is being renamed to 'cpbtrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cpbtrs_")]
    private static extern int cpbtrs(ref sbyte uplo, ref int n, ref int kd, ref int nrhs, ref FloatComplex ab, ref int ldab, ref FloatComplex b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'cppcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cppcon_")]
    private static extern int cppcon(ref sbyte uplo, ref int n, ref FloatComplex ap, ref float anorm, ref float rcond, ref FloatComplex work, ref float rwork, ref int info);

    // The DLL import function is being renamed to 'cpptrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cpptrf_")]
    private static extern int cpptrf(ref sbyte uplo, ref int n, ref FloatComplex ap, ref int info);

    // The DLL import function is being renamed to 'cpptri'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cpptri_")]
    private static extern int cpptri(ref sbyte uplo, ref int n, ref FloatComplex ap, ref int info);

    // The DLL import function is being renamed to 'cpptrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cpptrs_")]
    private static extern int cpptrs(ref sbyte uplo, ref int n, ref int nrhs, ref FloatComplex ap, ref FloatComplex b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'cptcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cptcon_")]
    private static extern int cptcon(ref int n, ref float d__, ref FloatComplex e, ref float anorm, ref float rcond, ref float rwork, ref int info);

    // The DLL import function is being renamed to 'cpttrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cpttrf_")]
    private static extern int cpttrf(ref int n, ref float d__, ref FloatComplex e, ref int info);

    // The DLL import function is being renamed to 'cpttrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cpttrs_")]
    private static extern int cpttrs(ref sbyte uplo, ref int n, ref int nrhs, ref float d__, ref FloatComplex e, ref FloatComplex b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'cspmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cspmv_")]
    private static extern int cspmv(ref sbyte uplo, ref int n, ref FloatComplex alpha, ref FloatComplex ap, ref FloatComplex x, ref int incx, ref FloatComplex beta, ref FloatComplex y, ref int incy);

    // The DLL import function is being renamed to 'csptrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "csptrf_")]
    private static extern int csptrf(ref sbyte uplo, ref int n, ref FloatComplex ap, ref int ipiv, ref int info);

    // The DLL import function is being renamed to 'csptrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "csptrs_")]
    private static extern int csptrs(ref sbyte uplo, ref int n, ref int nrhs, ref FloatComplex ap, ref int ipiv, ref FloatComplex b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'ctpcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "ctpcon_")]
    private static extern int ctpcon(ref sbyte norm, ref sbyte uplo, ref sbyte diag, ref int n, ref FloatComplex ap, ref float rcond, ref FloatComplex work, ref float rwork, ref int info);

    // The DLL import function is being renamed to 'ctpmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "ctpmv_")]
    private static extern int ctpmv(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n, ref FloatComplex ap, ref FloatComplex x, ref int incx);

    // The DLL import function is being renamed to 'ctptri'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "ctptri_")]
    private static extern int ctptri(ref sbyte uplo, ref sbyte diag, ref int n, ref FloatComplex ap, ref int info);

    // The DLL import function is being renamed to 'ctptrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "ctptrs_")]
    private static extern int ctptrs(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n, ref int nrhs, ref FloatComplex ap, ref FloatComplex b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'ctrmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "ctrmv_")]
    private static extern int ctrmv(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n, ref FloatComplex a, ref int lda, ref FloatComplex x, ref int incx);

    // The DLL import function is being renamed to 'cungqr'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cungqr_")]
    private static extern int cungqr(ref int m, ref int n, ref int k, ref FloatComplex a, ref int lda, ref FloatComplex tau, ref FloatComplex work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'cunmqr'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "cunmqr_")]
    private static extern int cunmqr(ref sbyte side, ref sbyte trans, ref int m, ref int n, ref int k, ref FloatComplex a, ref int lda, ref FloatComplex tau, ref FloatComplex c__, ref int ldc, ref FloatComplex work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'daxpy'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "daxpy_")]
    private static extern int daxpy(ref int n, ref double da, ref double dx, ref int incx, ref double dy, ref int incy);

    /// <summary>
    /// This entry point delivers the dot product through the leading ref argument, and the stride
    /// parameters are named xStride and yStride.
    /// </summary>
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "void_ddot_")]
    private static extern void ddot(ref double result, ref int n, ref double dx, ref int xStride, ref double dy, ref int yStride);

    // The DLL import function is being renamed to 'dgbcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgbcon_")]
    private static extern int dgbcon(ref sbyte norm, ref int n, ref int kl, ref int ku, ref double ab, ref int ldab, ref int ipiv, ref double anorm, ref double rcond, ref double work, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'dgbmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgbmv_")]
    private static extern int dgbmv(ref sbyte trans, ref int m, ref int n, ref int kl, ref int ku, ref double alpha, ref double a, ref int lda, ref double x, ref int incx, ref double beta, ref double y, ref int incy);

    // The DLL import function is being renamed to 'dgbtrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgbtrf_")]
    private static extern int dgbtrf(ref int m, ref int n, ref int kl, ref int ku, ref double ab, ref int ldab, ref int ipiv, ref int info);

    // The DLL import function is being renamed to 'dgbtrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgbtrs_")]
    private static extern int dgbtrs(ref sbyte trans, ref int n, ref int kl, ref int ku, ref int nrhs, ref double ab, ref int ldab, ref int ipiv, ref double b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'dgebak'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgebak_")]
    private static extern int dgebak(ref sbyte job, ref sbyte side, ref int n, ref int ilo, ref int ihi, ref double scale, ref int m, ref double v, ref int ldv, ref int info);

    // The DLL import function is being renamed to 'dgeevx'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgeevx_")]
    private static extern int dgeevx(ref sbyte balanc, ref sbyte jobvl, ref sbyte jobvr, ref sbyte sense, ref int n, ref double a, ref int lda, ref double wr, ref double wi, ref double vl, ref int ldvl, ref double vr, ref int ldvr, ref int ilo, ref int ihi, ref double scale, ref double abnrm, ref double rconde, ref double rcondv, ref double work, ref int lwork, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'dgels'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgels_")]
    private static extern int dgels(ref sbyte trans, ref int m, ref int n, ref int nrhs, ref double a, ref int lda, ref double b, ref int ldb, ref double work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'dgelsd'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgelsd_")]
    private static extern int dgelsd(ref int m, ref int n, ref int nrhs, ref double a, ref int lda, ref double b, ref int ldb, ref double s, ref double rcond, ref int rank, ref double work, ref int lwork, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'dgelss'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgelss_")]
    private static extern int dgelss(ref int m, ref int n, ref int nrhs, ref double a, ref int lda, ref double b, ref int ldb, ref double s, ref double rcond, ref int rank, ref double work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'dgelsx'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgelsx_")]
    private static extern int dgelsx(ref int m, ref int n, ref int nrhs, ref double a, ref int lda, ref double b, ref int ldb, ref int jpvt, ref double rcond, ref int rank, ref double work, ref int info);

    // The DLL import function is being renamed to 'dgelsy'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgelsy_")]
    private static extern int dgelsy(ref int m, ref int n, ref int nrhs, ref double a, ref int lda, ref double b, ref int ldb, ref int jpvt, ref double rcond, ref int rank, ref double work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'dgeqp3'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgeqp3_")]
    private static extern int dgeqp3(ref int m, ref int n, ref double a, ref int lda, ref int jpvt, ref double tau, ref double work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'dgeqrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgeqrf_")]
    private static extern int dgeqrf(ref int m, ref int n, ref double a, ref int lda, ref double tau, ref double work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'dgesdd'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgesdd_")]
    private static extern int dgesdd(ref sbyte jobz, ref int m, ref int n, ref double a, ref int lda, ref double s, ref double u, ref int ldu, ref double vt, ref int ldvt, ref double work, ref int lwork, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'dgesvd'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgesvd_")]
    private static extern int dgesvd(ref sbyte jobu, ref sbyte jobvt, ref int m, ref int n, ref double a, ref int lda, ref double s, ref double u, ref int ldu, ref double vt, ref int ldvt, ref double work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'dgtcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgtcon_")]
    private static extern int dgtcon(ref sbyte norm, ref int n, ref double dl, ref double d__, ref double du, ref double du2, ref int ipiv, ref double anorm, ref double rcond, ref double work, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'dgttrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgttrf_")]
    private static extern int dgttrf(ref int n, ref double dl, ref double d__, ref double du, ref double du2, ref int ipiv, ref int info);

    // The DLL import function is being renamed to 'dgttrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dgttrs_")]
    private static extern int dgttrs(ref sbyte trans, ref int n, ref int nrhs, ref double dl, ref double d__, ref double du, ref double du2, ref int ipiv, ref double b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'dorgqr'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dorgqr_")]
    private static extern int dorgqr(ref int m, ref int n, ref int k, ref double a, ref int lda, ref double tau, ref double work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'dormqr'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dormqr_")]
    private static extern int dormqr(ref sbyte side, ref sbyte trans, ref int m, ref int n, ref int k, ref double a, ref int lda, ref double tau, ref double c__, ref int ldc, ref double work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'dpbcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dpbcon_")]
    private static extern int dpbcon(ref sbyte uplo, ref int n, ref int kd, ref double ab, ref int ldab, ref double anorm, ref double rcond, ref double work, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'dpbtrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dpbtrf_")]
    private static extern int dpbtrf(ref sbyte uplo, ref int n, ref int kd, ref double ab, ref int ldab, ref int info);

    // The DLL import function is being renamed to 'dpbtrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dpbtrs_")]
    private static extern int dpbtrs(ref sbyte uplo, ref int n, ref int kd, ref int nrhs, ref double ab, ref int ldab, ref double b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'dpocon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dpocon_")]
    private static extern int dpocon(ref sbyte uplo, ref int n, ref double a, ref int lda, ref double anorm, ref double rcond, ref double work, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'dposv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dposv_")]
    private static extern int dposv(ref sbyte uplo, ref int n, ref int nrhs, ref double a, ref int lda, ref double b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'dposvx'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dposvx_")]
    private static extern int dposvx(ref sbyte fact, ref sbyte uplo, ref int n, ref int nrhs, ref double a, ref int lda, ref double af, ref int ldaf, ref sbyte equed, ref double s, ref double b, ref int ldb, ref double x, ref int ldx, ref double rcond, ref double ferr, ref double berr, ref double work, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'dppcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dppcon_")]
    private static extern int dppcon(ref sbyte uplo, ref int n, ref double ap, ref double anorm, ref double rcond, ref double work, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'dpptrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dpptrf_")]
    private static extern int dpptrf(ref sbyte uplo, ref int n, ref double ap, ref int info);

    // The DLL import function is being renamed to 'dpptri'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dpptri_")]
    private static extern int dpptri(ref sbyte uplo, ref int n, ref double ap, ref int info);

    // The DLL import function is being renamed to 'dpptrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dpptrs_")]
    private static extern int dpptrs(ref sbyte uplo, ref int n, ref int nrhs, ref double ap, ref double b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'dptcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dptcon_")]
    private static extern int dptcon(ref int n, ref double d__, ref double e, ref double anorm, ref double rcond, ref double work, ref int info);

    // The DLL import function is being renamed to 'dpttrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dpttrf_")]
    private static extern int dpttrf(ref int n, ref double d__, ref double e, ref int info);

    // The DLL import function is being renamed to 'dpttrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dpttrs_")]
    private static extern int dpttrs(ref int n, ref int nrhs, ref double d__, ref double e, ref double b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'dsbmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dsbmv_")]
    private static extern int dsbmv(ref sbyte uplo, ref int n, ref int k, ref double alpha, ref double a, ref int lda, ref double x, ref int incx, ref double beta, ref double y, ref int incy);

    // The DLL import function is being renamed to 'dspcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dspcon_")]
    private static extern int dspcon(ref sbyte uplo, ref int n, ref double ap, ref int ipiv, ref double anorm, ref double rcond, ref double work, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'dspevx'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dspevx_")]
    private static extern int dspevx(ref sbyte jobz, ref sbyte range, ref sbyte uplo, ref int n, ref double ap, ref double vl, ref double vu, ref int il, ref int iu, ref double abstol, ref int m, ref double w, ref double z__, ref int ldz, ref double work, ref int iwork, ref int ifail, ref int info);

    // The DLL import function is being renamed to 'dspmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dspmv_")]
    private static extern int dspmv(ref sbyte uplo, ref int n, ref double alpha, ref double ap, ref double x, ref int incx, ref double beta, ref double y, ref int incy);

    // The DLL import function is being renamed to 'dsptrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dsptrf_")]
    private static extern int dsptrf(ref sbyte uplo, ref int n, ref double ap, ref int ipiv, ref int info);

    // The DLL import function is being renamed to 'dsptri'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dsptri_")]
    private static extern int dsptri(ref sbyte uplo, ref int n, ref double ap, ref int ipiv, ref double work, ref int info);

    // The DLL import function is being renamed to 'dsptrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dsptrs_")]
    private static extern int dsptrs(ref sbyte uplo, ref int n, ref int nrhs, ref double ap, ref int ipiv, ref double b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'dtpcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dtpcon_")]
    private static extern int dtpcon(ref sbyte norm, ref sbyte uplo, ref sbyte diag, ref int n, ref double ap, ref double rcond, ref double work, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'dtpmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dtpmv_")]
    private static extern int dtpmv(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n, ref double ap, ref double x, ref int incx);

    // The DLL import function is being renamed to 'dtptri'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dtptri_")]
    private static extern int dtptri(ref sbyte uplo, ref sbyte diag, ref int n, ref double ap, ref int info);

    // The DLL import function is being renamed to 'dtptrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dtptrs_")]
    private static extern int dtptrs(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n, ref int nrhs, ref double ap, ref double b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'dtrcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dtrcon_")]
    private static extern int dtrcon(ref sbyte norm, ref sbyte uplo, ref sbyte diag, ref int n, ref double a, ref int lda, ref double rcond, ref double work, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'dtrmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "dtrmv_")]
    private static extern int dtrmv(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n, ref double a, ref int lda, ref double x, ref int incx);

    // The DLL import function is being renamed to 'saxpy'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "saxpy_")]
    private static extern int saxpy(ref int n, ref float sa, ref float sx, ref int incx, ref float sy, ref int incy);

    /// <summary>
    /// Takes float vectors but returns the product through a double ref argument. nmath_dot narrows
    /// it back to float.
    /// </summary>
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "void_sdot_")]
    private static extern void sdot(ref double result, ref int n, ref float sx, ref int xStride, ref float sy, ref int yStride);

    // The DLL import function is being renamed to 'sgbcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sgbcon_")]
    private static extern int sgbcon(ref sbyte norm, ref int n, ref int kl, ref int ku, ref float ab, ref int ldab, ref int ipiv, ref float anorm, ref float rcond, ref float work, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'sgbmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sgbmv_")]
    private static extern int sgbmv(ref sbyte trans, ref int m, ref int n, ref int kl, ref int ku, ref float alpha, ref float a, ref int lda, ref float x, ref int incx, ref float beta, ref float y, ref int incy);

    // The DLL import function is being renamed to 'sgbtrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sgbtrf_")]
    private static extern int sgbtrf(ref int m, ref int n, ref int kl, ref int ku, ref float ab, ref int ldab, ref int ipiv, ref int info);

    // The DLL import function is being renamed to 'sgbtrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sgbtrs_")]
    private static extern int sgbtrs(ref sbyte trans, ref int n, ref int kl, ref int ku, ref int nrhs, ref float ab, ref int ldab, ref int ipiv, ref float b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'sgebak'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sgebak_")]
    private static extern int sgebak(ref sbyte job, ref sbyte side, ref int n, ref int ilo, ref int ihi, ref float scale, ref int m, ref float v, ref int ldv, ref int info);

    // The DLL import function is being renamed to 'sgeevx'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sgeevx_")]
    private static extern int sgeevx(ref sbyte balanc, ref sbyte jobvl, ref sbyte jobvr, ref sbyte sense, ref int n, ref float a, ref int lda, ref float wr, ref float wi, ref float vl, ref int ldvl, ref float vr, ref int ldvr, ref int ilo, ref int ihi, ref float scale, ref float abnrm, ref float rconde, ref float rcondv, ref float work, ref int lwork, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'sgeqp3'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sgeqp3_")]
    private static extern int sgeqp3(ref int m, ref int n, ref float a, ref int lda, ref int jpvt, ref float tau, ref float work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'sgeqrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sgeqrf_")]
    private static extern int sgeqrf(ref int m, ref int n, ref float a, ref int lda, ref float tau, ref float work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'sgesdd'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sgesdd_")]
    private static extern int sgesdd(ref sbyte jobz, ref int m, ref int n, ref float a, ref int lda, ref float s, ref float u, ref int ldu, ref float vt, ref int ldvt, ref float work, ref int lwork, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'sgesvd'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sgesvd_")]
    private static extern int sgesvd(ref sbyte jobu, ref sbyte jobvt, ref int m, ref int n, ref float a, ref int lda, ref float s, ref float u, ref int ldu, ref float vt, ref int ldvt, ref float work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'sgtcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sgtcon_")]
    private static extern int sgtcon(ref sbyte norm, ref int n, ref float dl, ref float d__, ref float du, ref float du2, ref int ipiv, ref float anorm, ref float rcond, ref float work, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'sgttrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sgttrf_")]
    private static extern int sgttrf(ref int n, ref float dl, ref float d__, ref float du, ref float du2, ref int ipiv, ref int info);

    // The DLL import function is being renamed to 'sgttrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sgttrs_")]
    private static extern int sgttrs(ref sbyte trans, ref int n, ref int nrhs, ref float dl, ref float d__, ref float du, ref float du2, ref int ipiv, ref float b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'sorgqr'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sorgqr_")]
    private static extern int sorgqr(ref int m, ref int n, ref int k, ref float a, ref int lda, ref float tau, ref float work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'sormqr'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sormqr_")]
    private static extern int sormqr(ref sbyte side, ref sbyte trans, ref int m, ref int n, ref int k, ref float a, ref int lda, ref float tau, ref float c__, ref int ldc, ref float work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'spbcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "spbcon_")]
    private static extern int spbcon(ref sbyte uplo, ref int n, ref int kd, ref float ab, ref int ldab, ref float anorm, ref float rcond, ref float work, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'spbtrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "spbtrf_")]
    private static extern int spbtrf(ref sbyte uplo, ref int n, ref int kd, ref float ab, ref int ldab, ref int info);

    // The DLL import function is being renamed to 'spbtrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "spbtrs_")]
    private static extern int spbtrs(ref sbyte uplo, ref int n, ref int kd, ref int nrhs, ref float ab, ref int ldab, ref float b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'spocon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "spocon_")]
    private static extern int spocon(ref sbyte uplo, ref int n, ref float a, ref int lda, ref float anorm, ref float rcond, ref float work, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'sppcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sppcon_")]
    private static extern int sppcon(ref sbyte uplo, ref int n, ref float ap, ref float anorm, ref float rcond, ref float work, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'spptrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "spptrf_")]
    private static extern int spptrf(ref sbyte uplo, ref int n, ref float ap, ref int info);

    // The DLL import function is being renamed to 'spptri'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "spptri_")]
    private static extern int spptri(ref sbyte uplo, ref int n, ref float ap, ref int info);

    // The DLL import function is being renamed to 'spptrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "spptrs_")]
    private static extern int spptrs(ref sbyte uplo, ref int n, ref int nrhs, ref float ap, ref float b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'sptcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sptcon_")]
    private static extern int sptcon(ref int n, ref float d__, ref float e, ref float anorm, ref float rcond, ref float work, ref int info);

    // The DLL import function is being renamed to 'spttrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "spttrf_")]
    private static extern int spttrf(ref int n, ref float d__, ref float e, ref int info);

    // The DLL import function is being renamed to 'spttrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "spttrs_")]
    private static extern int spttrs(ref int n, ref int nrhs, ref float d__, ref float e, ref float b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'ssbmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "ssbmv_")]
    private static extern int ssbmv(ref sbyte uplo, ref int n, ref int k, ref float alpha, ref float a, ref int lda, ref float x, ref int incx, ref float beta, ref float y, ref int incy);

    // The DLL import function is being renamed to 'sspcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sspcon_")]
    private static extern int sspcon(ref sbyte uplo, ref int n, ref float ap, ref int ipiv, ref float anorm, ref float rcond, ref float work, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'sspevx'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sspevx_")]
    private static extern int sspevx(ref sbyte jobz, ref sbyte range, ref sbyte uplo, ref int n, ref float ap, ref float vl, ref float vu, ref int il, ref int iu, ref float abstol, ref int m, ref float w, ref float z__, ref int ldz, ref float work, ref int iwork, ref int ifail, ref int info);

    // The DLL import function is being renamed to 'sspmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "sspmv_")]
    private static extern int sspmv(ref sbyte uplo, ref int n, ref float alpha, ref float ap, ref float x, ref int incx, ref float beta, ref float y, ref int incy);

    // The DLL import function is being renamed to 'ssptrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "ssptrf_")]
    private static extern int ssptrf(ref sbyte uplo, ref int n, ref float ap, ref int ipiv, ref int info);

    // The DLL import function is being renamed to 'ssptri'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "ssptri_")]
    private static extern int ssptri(ref sbyte uplo, ref int n, ref float ap, ref int ipiv, ref float work, ref int info);

    // The DLL import function is being renamed to 'ssptrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "ssptrs_")]
    private static extern int ssptrs(ref sbyte uplo, ref int n, ref int nrhs, ref float ap, ref int ipiv, ref float b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'stpcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "stpcon_")]
    private static extern int stpcon(ref sbyte norm, ref sbyte uplo, ref sbyte diag, ref int n, ref float ap, ref float rcond, ref float work, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'stpmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "stpmv_")]
    private static extern int stpmv(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n, ref float ap, ref float x, ref int incx);

    // The DLL import function is being renamed to 'stptri'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "stptri_")]
    private static extern int stptri(ref sbyte uplo, ref sbyte diag, ref int n, ref float ap, ref int info);

    // The DLL import function is being renamed to 'stptrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "stptrs_")]
    private static extern int stptrs(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n, ref int nrhs, ref float ap, ref float b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'strcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "strcon_")]
    private static extern int strcon(ref sbyte norm, ref sbyte uplo, ref sbyte diag, ref int n, ref float a, ref int lda, ref float rcond, ref float work, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'strmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "strmv_")]
    private static extern int strmv(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n, ref float a, ref int lda, ref float x, ref int incx);

    // The DLL import function is being renamed to 'zaxpy'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zaxpy_")]
    private static extern int zaxpy(ref int n, ref DoubleComplex za, ref DoubleComplex zx, ref int incx, ref DoubleComplex zy, ref int incy);

    // The DLL import function is being renamed to 'zdotu'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zdotu_")]
    private static extern void zdotu(ref DoubleComplex ret_val, ref int n, ref DoubleComplex zx, ref int incx, ref DoubleComplex zy, ref int incy);

    // The DLL import function is being renamed to 'zgbcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zgbcon_")]
    private static extern int zgbcon(ref sbyte norm, ref int n, ref int kl, ref int ku, ref DoubleComplex ab, ref int ldab, ref int ipiv, ref double anorm, ref double rcond, ref DoubleComplex work, ref double rwork, ref int info);

    // The DLL import function is being renamed to 'zgbmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zgbmv_")]
    private static extern int zgbmv(ref sbyte trans, ref int m, ref int n, ref int kl, ref int ku, ref DoubleComplex alpha, ref DoubleComplex a, ref int lda, ref DoubleComplex x, ref int incx, ref DoubleComplex beta, ref DoubleComplex y, ref int incy);

    // The DLL import function is being renamed to 'zgbtrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zgbtrf_")]
    private static extern int zgbtrf(ref int m, ref int n, ref int kl, ref int ku, ref DoubleComplex ab, ref int ldab, ref int ipiv, ref int info);

    // The DLL import function is being renamed to 'zgbtrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zgbtrs_")]
    private static extern int zgbtrs(ref sbyte trans, ref int n, ref int kl, ref int ku, ref int nrhs, ref DoubleComplex ab, ref int ldab, ref int ipiv, ref DoubleComplex b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'zgebak'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zgebak_")]
    private static extern int zgebak(ref sbyte job, ref sbyte side, ref int n, ref int ilo, ref int ihi, ref double scale, ref int m, ref DoubleComplex v, ref int ldv, ref int info);

    // The DLL import function is being renamed to 'zgebal'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zgebal_")]
    private static extern int zgebal(ref sbyte job, ref int n, ref DoubleComplex a, ref int lda, ref int ilo, ref int ihi, ref double scale, ref int info);

    // The DLL import function is being renamed to 'zgeevx'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zgeevx_")]
    private static extern int zgeevx(ref sbyte balanc, ref sbyte jobvl, ref sbyte jobvr, ref sbyte sense, ref int n, ref DoubleComplex a, ref int lda, ref DoubleComplex w, ref DoubleComplex vl, ref int ldvl, ref DoubleComplex vr, ref int ldvr, ref int ilo, ref int ihi, ref double scale, ref double abnrm, ref double rconde, ref double rcondv, ref DoubleComplex work, ref int lwork, ref double rwork, ref int info);

    // The DLL import function is being renamed to 'zgehrd'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zgehrd_")]
    private static extern int zgehrd(ref int n, ref int ilo, ref int ihi, ref DoubleComplex a, ref int lda, ref DoubleComplex tau, ref DoubleComplex work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'zgeqp3'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zgeqp3_")]
    private static extern int zgeqp3(ref int m, ref int n, ref DoubleComplex a, ref int lda, ref int jpvt, ref DoubleComplex tau, ref DoubleComplex work, ref int lwork, ref double rwork, ref int info);

    // The DLL import function is being renamed to 'zgeqrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zgeqrf_")]
    private static extern int zgeqrf(ref int m, ref int n, ref DoubleComplex a, ref int lda, ref DoubleComplex tau, ref DoubleComplex work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'zgesdd'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zgesdd_")]
    private static extern int zgesdd(ref sbyte jobz, ref int m, ref int n, ref DoubleComplex a, ref int lda, ref double s, ref DoubleComplex u, ref int ldu, ref DoubleComplex vt, ref int ldvt, ref DoubleComplex work, ref int lwork, ref double rwork, ref int iwork, ref int info);

    // The DLL import function is being renamed to 'zgesvd'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zgesvd_")]
    private static extern int zgesvd(ref sbyte jobu, ref sbyte jobvt, ref int m, ref int n, ref DoubleComplex a, ref int lda, ref double s, ref DoubleComplex u, ref int ldu, ref DoubleComplex vt, ref int ldvt, ref DoubleComplex work, ref int lwork, ref double rwork, ref int info);

    // The DLL import function is being renamed to 'zgtcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zgtcon_")]
    private static extern int zgtcon(ref sbyte norm, ref int n, ref DoubleComplex dl, ref DoubleComplex d__, ref DoubleComplex du, ref DoubleComplex du2, ref int ipiv, ref double anorm, ref double rcond, ref DoubleComplex work, ref int info);

    // The DLL import function is being renamed to 'zgttrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zgttrf_")]
    private static extern int zgttrf(ref int n, ref DoubleComplex dl, ref DoubleComplex d__, ref DoubleComplex du, ref DoubleComplex du2, ref int ipiv, ref int info);

    // The DLL import function is being renamed to 'zgttrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zgttrs_")]
    private static extern int zgttrs(ref sbyte trans, ref int n, ref int nrhs, ref DoubleComplex dl, ref DoubleComplex d__, ref DoubleComplex du, ref DoubleComplex du2, ref int ipiv, ref DoubleComplex b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'zhbmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zhbmv_")]
    private static extern int zhbmv(ref sbyte uplo, ref int n, ref int k, ref DoubleComplex alpha, ref DoubleComplex a, ref int lda, ref DoubleComplex x, ref int incx, ref DoubleComplex beta, ref DoubleComplex y, ref int incy);

    // The DLL import function is being renamed to 'zhpcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zhpcon_")]
    private static extern int zhpcon(ref sbyte uplo, ref int n, ref DoubleComplex ap, ref int ipiv, ref double anorm, ref double rcond, ref DoubleComplex work, ref int info);

    // The DLL import function is being renamed to 'zhpevx'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zhpevx_")]
    private static extern int zhpevx(ref sbyte jobz, ref sbyte range, ref sbyte uplo, ref int n, ref DoubleComplex ap, ref double vl, ref double vu, ref int il, ref int iu, ref double abstol, ref int m, ref double w, ref DoubleComplex z__, ref int ldz, ref DoubleComplex work, ref double rwork, ref int iwork, ref int ifail, ref int info);

    // The DLL import function is being renamed to 'zhpmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zhpmv_")]
    private static extern int zhpmv(ref sbyte uplo, ref int n, ref DoubleComplex alpha, ref DoubleComplex ap, ref DoubleComplex x, ref int incx, ref DoubleComplex beta, ref DoubleComplex y, ref int incy);

    // The DLL import function is being renamed to 'zhptrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zhptrf_")]
    private static extern int zhptrf(ref sbyte uplo, ref int n, ref DoubleComplex ap, ref int ipiv, ref int info);

    // The DLL import function is being renamed to 'zhptri'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zhptri_")]
    private static extern int zhptri(ref sbyte uplo, ref int n, ref DoubleComplex ap, ref int ipiv, ref DoubleComplex work, ref int info);

    // The DLL import function is being renamed to 'zhptrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zhptrs_")]
    private static extern int zhptrs(ref sbyte uplo, ref int n, ref int nrhs, ref DoubleComplex ap, ref int ipiv, ref DoubleComplex b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'zhseqr'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zhseqr_")]
    private static extern int zhseqr(ref sbyte job, ref sbyte compz, ref int n, ref int ilo, ref int ihi, ref DoubleComplex h__, ref int ldh, ref DoubleComplex w, ref DoubleComplex z__, ref int ldz, ref DoubleComplex work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'zpbcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zpbcon_")]
    private static extern int zpbcon(ref sbyte uplo, ref int n, ref int kd, ref DoubleComplex ab, ref int ldab, ref double anorm, ref double rcond, ref DoubleComplex work, ref double rwork, ref int info);

    // The DLL import function is being renamed to 'zpbtrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zpbtrf_")]
    private static extern int zpbtrf(ref sbyte uplo, ref int n, ref int kd, ref DoubleComplex ab, ref int ldab, ref int info);

    // The DLL import function is being renamed to 'zpbtrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zpbtrs_")]
    private static extern int zpbtrs(ref sbyte uplo, ref int n, ref int kd, ref int nrhs, ref DoubleComplex ab, ref int ldab, ref DoubleComplex b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'zppcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zppcon_")]
    private static extern int zppcon(ref sbyte uplo, ref int n, ref DoubleComplex ap, ref double anorm, ref double rcond, ref DoubleComplex work, ref double rwork, ref int info);

    // The DLL import function is being renamed to 'zpptrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zpptrf_")]
    private static extern int zpptrf(ref sbyte uplo, ref int n, ref DoubleComplex ap, ref int info);

    // The DLL import function is being renamed to 'zpptri'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zpptri_")]
    private static extern int zpptri(ref sbyte uplo, ref int n, ref DoubleComplex ap, ref int info);

    // The DLL import function is being renamed to 'zpptrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zpptrs_")]
    private static extern int zpptrs(ref sbyte uplo, ref int n, ref int nrhs, ref DoubleComplex ap, ref DoubleComplex b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'zptcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zptcon_")]
    private static extern int zptcon(ref int n, ref double d__, ref DoubleComplex e, ref double anorm, ref double rcond, ref double rwork, ref int info);

    // The DLL import function is being renamed to 'zpttrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zpttrf_")]
    private static extern int zpttrf(ref int n, ref double d__, ref DoubleComplex e, ref int info);

    // The DLL import function is being renamed to 'zpttrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zpttrs_")]
    private static extern int zpttrs(ref sbyte uplo, ref int n, ref int nrhs, ref double d__, ref DoubleComplex e, ref DoubleComplex b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'zspcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zspcon_")]
    private static extern int zspcon(ref sbyte uplo, ref int n, ref DoubleComplex ap, ref int ipiv, ref double anorm, ref double rcond, ref DoubleComplex work, ref int info);

    // The DLL import function is being renamed to 'zspmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zspmv_")]
    private static extern int zspmv(ref sbyte uplo, ref int n, ref DoubleComplex alpha, ref DoubleComplex ap, ref DoubleComplex x, ref int incx, ref DoubleComplex beta, ref DoubleComplex y, ref int incy);

    // The DLL import function is being renamed to 'zsptrf'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zsptrf_")]
    private static extern int zsptrf(ref sbyte uplo, ref int n, ref DoubleComplex ap, ref int ipiv, ref int info);

    // The DLL import function is being renamed to 'zsptri'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zsptri_")]
    private static extern int zsptri(ref sbyte uplo, ref int n, ref DoubleComplex ap, ref int ipiv, ref DoubleComplex work, ref int info);

    // The DLL import function is being renamed to 'zsptrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zsptrs_")]
    private static extern int zsptrs(ref sbyte uplo, ref int n, ref int nrhs, ref DoubleComplex ap, ref int ipiv, ref DoubleComplex b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'ztpcon'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "ztpcon_")]
    private static extern int ztpcon(ref sbyte norm, ref sbyte uplo, ref sbyte diag, ref int n, ref DoubleComplex ap, ref double rcond, ref DoubleComplex work, ref double rwork, ref int info);

    // The DLL import function is being renamed to 'ztpmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "ztpmv_")]
    private static extern int ztpmv(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n, ref DoubleComplex ap, ref DoubleComplex x, ref int incx);

    // The DLL import function is being renamed to 'ztptri'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "ztptri_")]
    private static extern int ztptri(ref sbyte uplo, ref sbyte diag, ref int n, ref DoubleComplex ap, ref int info);

    // The DLL import function is being renamed to 'ztptrs'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "ztptrs_")]
    private static extern int ztptrs(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n, ref int nrhs, ref DoubleComplex ap, ref DoubleComplex b, ref int ldb, ref int info);

    // The DLL import function is being renamed to 'ztrevc'. All parameters except select, which is already an address, are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "ztrevc_")]
    private static extern int ztrevc(ref sbyte side, ref sbyte howmny, nint select, ref int n, ref DoubleComplex t, ref int ldt, ref DoubleComplex vl, ref int ldvl, ref DoubleComplex vr, ref int ldvr, ref int mm, ref int m, ref DoubleComplex work, ref double rwork, ref int info);

    // The DLL import function is being renamed to 'ztrmv'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "ztrmv_")]
    private static extern int ztrmv(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n, ref DoubleComplex a, ref int lda, ref DoubleComplex x, ref int incx);

    // The DLL import function is being renamed to 'zunghr'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zunghr_")]
    private static extern int zunghr(ref int n, ref int ilo, ref int ihi, ref DoubleComplex a, ref int lda, ref DoubleComplex tau, ref DoubleComplex work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'zungqr'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zungqr_")]
    private static extern int zungqr(ref int m, ref int n, ref int k, ref DoubleComplex a, ref int lda, ref DoubleComplex tau, ref DoubleComplex work, ref int lwork, ref int info);

    // The DLL import function is being renamed to 'zunmqr'. All parameters are passed by reference to maintain Fortran-style calling.
    [DllImport(NMATH_LAPACK_DLL, EntryPoint = "zunmqr_")]
    private static extern int zunmqr(ref sbyte side, ref sbyte trans, ref int m, ref int n, ref int k, ref DoubleComplex a, ref int lda, ref DoubleComplex tau, ref DoubleComplex c__, ref int ldc, ref DoubleComplex work, ref int lwork, ref int info);
    /// <summary>
    /// Hands balancing, eigenvalues, optional left and right eigenvectors and condition numbers to
    /// the native routine. All buffers, including work of length lwork, come from the caller, and a
    /// is overwritten.
    /// </summary>
    public static void nmath_geevx(
            ref sbyte balanc, ref sbyte jobvl, ref sbyte jobvr, ref sbyte sense,
            ref int n, ref float a, ref int lda, ref float wr, ref float wi,
            ref float vl, ref int ldvl, ref float vr, ref int ldvr, ref int ilo,
            ref int ihi, ref float scale, ref float abnrm, ref float rconde,
            ref float rcondv, ref float work,
            ref int lwork, ref int iwork, ref int info)
    {
        sgeevx(ref balanc, ref jobvl, ref jobvr, ref sense, ref n, ref a, ref lda, ref wr, ref wi,
                ref vl, ref ldvl, ref vr, ref ldvr, ref ilo, ref ihi, ref scale, ref abnrm,
                ref rconde, ref rcondv, ref work, ref lwork, ref iwork, ref info);
    }

    /// <summary>
    /// Undoes the balancing recorded in scale, ilo and ihi on the eigenvector matrix v. Those
    /// arguments must come from the geevx call that produced v.
    /// </summary>
    public static void nmath_gebak(ref sbyte job, ref sbyte side, ref int n, ref int ilo, ref int ihi,
            ref float scale, ref int m, ref float v, ref int ldv, ref int info)
    {
        sgebak(ref job, ref side, ref n, ref ilo, ref ihi,
                ref scale, ref m, ref v, ref ldv, ref info);
    }

    /// <summary>
    /// Selected eigenvalues of a packed symmetric matrix. The caller provides work, iwork and
    /// ifail, and ap is destroyed. m returns how many eigenvalues were found.
    /// </summary>
    public static void nmath_spevx(
            ref sbyte jobz, ref sbyte range, ref sbyte uplo, ref int n,
            ref float ap, ref float vl, ref float vu, ref int il, ref int iu,
            ref float abstol, ref int m, ref float w, ref float z, ref int ldz,
            ref float work, ref int iwork, ref int ifail, ref int info)
    {
        sspevx(ref jobz, ref range, ref uplo, ref n, ref ap, ref vl, ref vu, ref il,
                ref iu, ref abstol, ref m, ref w, ref z, ref ldz, ref work, ref iwork, ref ifail, ref info);
    }

    public static void nmath_tpmv(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n, ref float a, ref float x, ref int incx)
    {
        stpmv(ref uplo, ref trans, ref diag, ref n, ref a, ref x, ref incx);
    }

    public static void nmath_axpy(ref int n, ref float alpha, ref float x, ref int incx, ref float y, ref int incy)
    {
        saxpy(ref n, ref alpha, ref x, ref incx, ref y, ref incy);
    }

    public static void nmath_spmv(ref sbyte uplo, ref int n, ref float alpha, ref float ap, ref float x, ref int incx, ref float beta, ref float y, ref int incy)
    {
        sspmv(ref uplo, ref n, ref alpha, ref ap, ref x, ref incx, ref beta, ref y, ref incy);
    }

    public static void nmath_gbmv(ref sbyte trans, ref int m, ref int n, ref int kl, ref int ku, ref float alpha, ref float a, ref int lda, ref float x, ref int incx, ref float beta, ref float y, ref int incy)
    {
        sgbmv(ref trans, ref m, ref n, ref kl, ref ku, ref alpha, ref a, ref lda, ref x, ref incx, ref beta, ref y, ref incy);
    }

    /// <summary>
    /// The native dot product writes its result through the first argument rather than returning
    /// it. The single-precision inputs are accumulated into a double and then narrowed back to
    /// float on return.
    /// </summary>
    public static float nmath_dot(ref int n, ref float x, ref int incx, ref float y, ref int incy)
    {
        double ret_val = 0.0;
        sdot(ref ret_val, ref n, ref x, ref incx, ref y, ref incy);
        // Narrowing to float can lose the extra precision gathered in the double result. A sum
        // that exceeds the float range becomes infinity.
        return (float)ret_val;
    }

    public static void nmath_sbmv(ref sbyte uplo, ref int n, ref int k, ref float alpha, ref float a, ref int lda, ref float x, ref int incx, ref float beta, ref float y, ref int incy)
    {
        ssbmv(ref uplo, ref n, ref k, ref alpha, ref a, ref lda, ref x, ref incx, ref beta, ref y, ref incy);
    }

    // -- gttrf: Factorization --
    public static void nmath_gttrf(ref int n, ref float dl, ref float d, ref float du, ref float du2, ref int ipiv, ref int info)
    {
        sgttrf(ref n, ref dl, ref d, ref du, ref du2, ref ipiv, ref info);
    }

    // -- gttrs: Solve (uses factorization from gttrf) --
    public static void nmath_gttrs(ref sbyte trans, ref int n, ref int nrhs, ref float dl, ref float d, ref float du, ref float du2, ref int ipiv, ref float b, ref int ldb, ref int info)
    {
        sgttrs(ref trans, ref n, ref nrhs, ref dl, ref d, ref du, ref du2, ref ipiv, ref b, ref ldb, ref info);
    }

    // -- gtcon: Condition number (uses factorization from gttrf) --
    public static void nmath_gtcon(ref sbyte norm, ref int n, ref float dl, ref float d, ref float du, ref float du2, ref int ipiv, ref float anorm, ref float rcond, ref float work, ref int iwork, ref int info)
    {
        sgtcon(ref norm, ref n, ref dl, ref d, ref du, ref du2, ref ipiv, ref anorm, ref rcond, ref work, ref iwork, ref info);
    }

    // -- pttrf: Factorization --
    public static void nmath_pttrf(ref int n, ref float d, ref float e, ref int info)
    {
        spttrf(ref n, ref d, ref e, ref info);
    }

    // -- pttrs: Solve (uses factorization from pttrf) --
    public static void nmath_pttrs(ref int n, ref int nrhs, ref float d, ref float e, ref float b, ref int ldb, ref int info)
    {
        spttrs(ref n, ref nrhs, ref d, ref e, ref b, ref ldb, ref info);
    }

    // -- ptcon: Condition number (uses factorization from pttrf) --
    public static void nmath_ptcon(ref int n, ref float d, ref float e, ref float anorm, ref float rcond, ref float work, ref int info)
    {
        sptcon(ref n, ref d, ref e, ref anorm, ref rcond, ref work, ref info);
    }

    /// <summary>
    /// ap holds the packed triangle named by uplo and is replaced by its Cholesky factor.
    /// </summary>
    public static void nmath_pptrf(ref sbyte uplo, ref int n, ref float ap, ref int info)
    {
        spptrf(ref uplo, ref n, ref ap, ref info);
    }

    public static void nmath_pptrs(ref sbyte uplo, ref int n, ref int nrhs, ref float ap, ref float b, ref int ldb, ref int info)
    {
        spptrs(ref uplo, ref n, ref nrhs, ref ap, ref b, ref ldb, ref info);
    }

    public static void nmath_ppcon(ref sbyte uplo, ref int n, ref float ap, ref float anorm, ref float rcond, ref float work, ref int iwork, ref int info)
    {
        sppcon(ref uplo, ref n, ref ap, ref anorm, ref rcond, ref work, ref iwork, ref info);
    }

    /// <summary>
    /// The pivot array filled here is required unchanged by sptrs, spcon and sptri.
    /// </summary>
    public static void nmath_sptrf(ref sbyte uplo, ref int n, ref float ap, ref int ipiv, ref int info)
    {
        ssptrf(ref uplo, ref n, ref ap, ref ipiv, ref info);
    }

    public static void nmath_sptrs(ref sbyte uplo, ref int n, ref int nrhs, ref float ap, ref int ipiv, ref float b, ref int ldb, ref int info)
    {
        ssptrs(ref uplo, ref n, ref nrhs, ref ap, ref ipiv, ref b, ref ldb, ref info);
    }

    public static void nmath_pptri(ref sbyte uplo, ref int n, ref float ap, ref int info)
    {
        spptri(ref uplo, ref n, ref ap, ref info);
    }

    public static void nmath_spcon(ref sbyte uplo, ref int n, ref float ap, ref int ipiv, ref float anorm, ref float rcond, ref float work, ref int iwork, ref int info)
    {
        sspcon(ref uplo, ref n, ref ap, ref ipiv, ref anorm, ref rcond, ref work, ref iwork, ref info);
    }

    public static void nmath_sptri(ref sbyte uplo, ref int n, ref float ap, ref int ipiv, ref float work, ref int info)
    {
        ssptri(ref uplo, ref n, ref ap, ref ipiv, ref work, ref info);
    }

    /// <summary>
    /// ab must contain kl extra rows above the band for fill-in. ldab is therefore at least
    /// 2*kl+ku+1.
    /// </summary>
    public static void nmath_gbtrf(ref int m, ref int n, ref int kl, ref int ku, ref float ab, ref int ldab, ref int ipiv, ref int info)
    {
        sgbtrf(ref m, ref n, ref kl, ref ku, ref ab, ref ldab, ref ipiv, ref info);
    }

    public static void nmath_gbtrs(ref sbyte trans, ref int n, ref int kl, ref int ku, ref int nrhs, ref float ab, ref int ldab, ref int ipiv, ref float b, ref int ldb, ref int info)
    {
        sgbtrs(ref trans, ref n, ref kl, ref ku, ref nrhs, ref ab, ref ldab, ref ipiv, ref b, ref ldb, ref info);
    }

    public static void nmath_gbcon(ref sbyte norm, ref int n, ref int kl, ref int ku, ref float ab, ref int ldab, ref int ipiv, ref float anorm, ref float rcond, ref float work, ref int iwork, ref int info)
    {
        sgbcon(ref norm, ref n, ref kl, ref ku, ref ab, ref ldab, ref ipiv, ref anorm, ref rcond, ref work, ref iwork, ref info);
    }

    public static void nmath_pbtrf(ref sbyte uplo, ref int n, ref int kd, ref float ab, ref int ldab, ref int info)
    {
        spbtrf(ref uplo, ref n, ref kd, ref ab, ref ldab, ref info);
    }

    public static void nmath_pbtrs(ref sbyte uplo, ref int n, ref int kd, ref int nrhs, ref float ab, ref int ldab, ref float b, ref int ldb, ref int info)
    {
        spbtrs(ref uplo, ref n, ref kd, ref nrhs, ref ab, ref ldab, ref b, ref ldb, ref info);
    }

    public static void nmath_pocon(ref sbyte uplo, ref int n, ref float a, ref int lda, ref float anorm, ref float rcond, ref float work, ref int iwork, ref int info)
    {
        spocon(ref uplo, ref n, ref a, ref lda, ref anorm, ref rcond, ref work, ref iwork, ref info);
    }

    public static void nmath_trmv(ref sbyte uplo, ref sbyte transa, ref sbyte diag, ref int n, ref float a, ref int lda, ref float b, ref int incx)
    {
        strmv(ref uplo, ref transa, ref diag, ref n, ref a, ref lda, ref b, ref incx);
    }

    /// <summary>
    /// With the float and double overloads the caller supplies work and lwork, so an lwork of -1
    /// makes this only a size query.
    /// </summary>
    public static void nmath_geqrf(ref int m, ref int n, ref float a,
                ref int lda, ref float tau, ref float work,
                ref int lwork, ref int info)
    {
        sgeqrf(ref m, ref n, ref a, ref lda, ref tau, ref work, ref lwork, ref info);
    }

    public static void nmath_geqp3(ref int m, ref int n, ref float a,
             ref int lda, ref int jpvt, ref float tau,
             ref float work, ref int lwork, ref int info)
    {
        sgeqp3(ref m, ref n, ref a, ref lda, ref jpvt, ref tau, ref work, ref lwork, ref info);
    }

    /// <summary>
    /// a and tau must be the output of geqrf for the same k reflectors. c is overwritten with Q·C,
    /// Qᵀ·C, C·Q or C·Qᵀ, as chosen by side and trans.
    /// </summary>
    public static void nmath_ormqr(
        ref sbyte side, ref sbyte trans, ref int m, ref int n, ref int k,
        ref float a, ref int lda, ref float tau, ref float c, ref int ldc,
        ref float work, ref int lwork, ref int info)
    {
        sormqr(ref side, ref trans, ref m, ref n, ref k, ref a, ref lda,
                ref tau, ref c, ref ldc, ref work, ref lwork, ref info);
    }

    /// <summary>
    /// Builds Q explicitly in a from the reflectors of geqrf, overwriting them.
    /// </summary>
    public static void nmath_orgqr(ref int m, ref int n, ref int k,
             ref float a, ref int lda, ref float tau,
             ref float work, ref int lwork, ref int info)
    {
        sorgqr(ref m, ref n, ref k, ref a, ref lda, ref tau, ref work, ref lwork, ref info);
    }

    /// <summary>
    /// The divide-and-conquer SVD. a is destroyed, and work and iwork are sized by the caller.
    /// </summary>
    public static void nmath_gesdd(ref sbyte jobz, ref int m, ref int n, ref float a,
            ref int lda, ref float s, ref float u, ref int ldu,
            ref float vt, ref int ldvt, ref float work, ref int lwork, ref int iwork, ref int info)
    {
        sgesdd(ref jobz, ref m, ref n, ref a, ref lda, ref s, ref u, ref ldu, ref vt,
                ref ldvt, ref work, ref lwork, ref iwork, ref info);
    }

    public static void nmath_gesvd(ref sbyte jobu, ref sbyte jobvt, ref int m, ref int n, ref float a,
            ref int lda, ref float s, ref float u, ref int ldu,
            ref float vt, ref int ldvt, ref float work,
            ref int lwork, ref int info)
    {
        sgesvd(ref jobu, ref jobvt, ref m, ref n, ref a, ref lda, ref s, ref u, ref ldu, ref vt,
                ref ldvt, ref work, ref lwork, ref info);
    }

    public static void nmath_tptrs(ref sbyte uplo, ref sbyte trans, ref sbyte diag,
             ref int n, ref int nrhs, ref float ap,
             ref float b, ref int ldb, ref int info)
    {
        stptrs(ref uplo, ref trans, ref diag, ref n, ref nrhs, ref ap, ref b, ref ldb, ref info);
    }

    public static void nmath_tpcon(ref sbyte norm, ref sbyte uplo, ref sbyte diag,
            ref int n, ref float ap, ref float rcond, ref float work, ref int iwork,
            ref int info)
    {
        stpcon(ref norm, ref uplo, ref diag, ref n, ref ap, ref rcond, ref work, ref iwork, ref info);
    }

    public static void nmath_tptri(ref sbyte uplo, ref sbyte diag, ref int n,
             ref float ap, ref int info)
    {
        stptri(ref uplo, ref diag, ref n, ref ap, ref info);
    }

    public static void nmath_trcon(ref sbyte norm, ref sbyte uplo, ref sbyte diag, ref int n,
             ref float a, ref int lda, ref float rcond, ref float work,
             ref int iwork, ref int info)
    {
        strcon(ref norm, ref uplo, ref diag, ref n, ref a, ref lda, ref rcond, ref work, ref iwork, ref info);
    }

    public static void nmath_pbcon(ref sbyte uplo, ref int n, ref int kd,
             ref float ab, ref int ldab, ref float anorm, ref float rcond,
             ref float work, ref int iwork, ref int info)
    {
        spbcon(ref uplo, ref n, ref kd, ref ab, ref ldab, ref anorm, ref rcond,
                ref work, ref iwork, ref info);
    }

    public static void nmath_tpmv(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n, ref double a, ref double x, ref int incx)
    {
        dtpmv(ref uplo, ref trans, ref diag, ref n, ref a, ref x, ref incx);
    }

    public static void nmath_axpy(ref int n, ref double alpha, ref double x, ref int incx, ref double y, ref int incy)
    {
        daxpy(ref n, ref alpha, ref x, ref incx, ref y, ref incy);
    }

    public static void nmath_spmv(ref sbyte uplo, ref int n, ref double alpha, ref double ap, ref double x, ref int incx, ref double beta, ref double y, ref int incy)
    {
        dspmv(ref uplo, ref n, ref alpha, ref ap, ref x, ref incx, ref beta, ref y, ref incy);
    }

    public static void nmath_gbmv(ref sbyte trans, ref int m, ref int n, ref int kl, ref int ku, ref double alpha, ref double a, ref int lda, ref double x, ref int incx, ref double beta, ref double y, ref int incy)
    {
        dgbmv(ref trans, ref m, ref n, ref kl, ref ku, ref alpha, ref a, ref lda, ref x, ref incx, ref beta, ref y, ref incy);
    }

    /// <summary>
    /// Same out-argument convention as the float overload. Here the double result is returned
    /// unchanged.
    /// </summary>
    public static double nmath_dot(ref int n, ref double x, ref int incx, ref double y, ref int incy)
    {
        double ret_val = 0.0;
        ddot(ref ret_val, ref n, ref x, ref incx, ref y, ref incy);
        return ret_val;
    }

    public static void nmath_sbmv(ref sbyte uplo, ref int n, ref int k, ref double alpha, ref double a, ref int lda, ref double x, ref int incx, ref double beta, ref double y, ref int incy)
    {
        dsbmv(ref uplo, ref n, ref k, ref alpha, ref a, ref lda, ref x, ref incx, ref beta, ref y, ref incy);
    }

    public static void nmath_gttrf(ref int n, ref double dl, ref double d, ref double du, ref double du2, ref int ipiv, ref int info)
    {
        dgttrf(ref n, ref dl, ref d, ref du, ref du2, ref ipiv, ref info);
    }

    public static void nmath_gttrs(ref sbyte trans, ref int n, ref int nrhs, ref double dl, ref double d, ref double du, ref double du2, ref int ipiv, ref double b, ref int ldb, ref int info)
    {
        dgttrs(ref trans, ref n, ref nrhs, ref dl, ref d, ref du, ref du2, ref ipiv, ref b, ref ldb, ref info);
    }

    public static void nmath_gtcon(ref sbyte norm, ref int n, ref double dl, ref double d, ref double du, ref double du2, ref int ipiv, ref double anorm, ref double rcond, ref double work, ref int iwork, ref int info)
    {
        dgtcon(ref norm, ref n, ref dl, ref d, ref du, ref du2, ref ipiv, ref anorm, ref rcond, ref work, ref iwork, ref info);
    }

    public static void nmath_pttrf(ref int n, ref double d, ref double e, ref int info)
    {
        dpttrf(ref n, ref d, ref e, ref info);
    }

    public static void nmath_pttrs(ref int n, ref int nrhs, ref double d, ref double e, ref double b, ref int ldb, ref int info)
    {
        dpttrs(ref n, ref nrhs, ref d, ref e, ref b, ref ldb, ref info);
    }

    public static void nmath_ptcon(ref int n, ref double d, ref double e, ref double anorm, ref double rcond, ref double work, ref int info)
    {
        dptcon(ref n, ref d, ref e, ref anorm, ref rcond, ref work, ref info);
    }

    public static void nmath_pptrf(ref sbyte uplo, ref int n, ref double ap, ref int info)
    {
        dpptrf(ref uplo, ref n, ref ap, ref info);
    }

    public static void nmath_pptrs(ref sbyte uplo, ref int n, ref int nrhs, ref double ap, ref double b, ref int ldb, ref int info)
    {
        dpptrs(ref uplo, ref n, ref nrhs, ref ap, ref b, ref ldb, ref info);
    }

    public static void nmath_ppcon(ref sbyte uplo, ref int n, ref double ap, ref double anorm, ref double rcond, ref double work, ref int iwork, ref int info)
    {
        dppcon(ref uplo, ref n, ref ap, ref anorm, ref rcond, ref work, ref iwork, ref info);
    }

    public static void nmath_sptrf(ref sbyte uplo, ref int n, ref double ap, ref int ipiv, ref int info)
    {
        dsptrf(ref uplo, ref n, ref ap, ref ipiv, ref info);
    }

    public static void nmath_sptrs(ref sbyte uplo, ref int n, ref int nrhs, ref double ap, ref int ipiv, ref double b, ref int ldb, ref int info)
    {
        dsptrs(ref uplo, ref n, ref nrhs, ref ap, ref ipiv, ref b, ref ldb, ref info);
    }

    public static void nmath_pptri(ref sbyte uplo, ref int n, ref double ap, ref int info)
    {
        dpptri(ref uplo, ref n, ref ap, ref info);
    }

    public static void nmath_spcon(ref sbyte uplo, ref int n, ref double ap, ref int ipiv, ref double anorm, ref double rcond, ref double work, ref int iwork, ref int info)
    {
        dspcon(ref uplo, ref n, ref ap, ref ipiv, ref anorm, ref rcond, ref work, ref iwork, ref info);
    }

    public static void nmath_sptri(ref sbyte uplo, ref int n, ref double ap, ref int ipiv, ref double work, ref int info)
    {
        dsptri(ref uplo, ref n, ref ap, ref ipiv, ref work, ref info);
    }

    public static void nmath_gbtrf(ref int m, ref int n, ref int kl, ref int ku, ref double ab, ref int ldab, ref int ipiv, ref int info)
    {
        dgbtrf(ref m, ref n, ref kl, ref ku, ref ab, ref ldab, ref ipiv, ref info);
    }

    public static void nmath_gbtrs(ref sbyte trans, ref int n, ref int kl, ref int ku, ref int nrhs, ref double ab, ref int ldab, ref int ipiv, ref double b, ref int ldb, ref int info)
    {
        dgbtrs(ref trans, ref n, ref kl, ref ku, ref nrhs, ref ab, ref ldab, ref ipiv, ref b, ref ldb, ref info);
    }

    public static void nmath_gbcon(ref sbyte norm, ref int n, ref int kl, ref int ku, ref double ab, ref int ldab, ref int ipiv, ref double anorm, ref double rcond, ref double work, ref int iwork, ref int info)
    {
        dgbcon(ref norm, ref n, ref kl, ref ku, ref ab, ref ldab, ref ipiv, ref anorm, ref rcond, ref work, ref iwork, ref info);
    }

    public static void nmath_pbtrf(ref sbyte uplo, ref int n, ref int kd, ref double ab, ref int ldab, ref int info)
    {
        dpbtrf(ref uplo, ref n, ref kd, ref ab, ref ldab, ref info);
    }

    public static void nmath_pbtrs(ref sbyte uplo, ref int n, ref int kd, ref int nrhs, ref double ab, ref int ldab, ref double b, ref int ldb, ref int info)
    {
        dpbtrs(ref uplo, ref n, ref kd, ref nrhs, ref ab, ref ldab, ref b, ref ldb, ref info);
    }

    public static void nmath_pocon(ref sbyte uplo, ref int n, ref double a, ref int lda, ref double anorm, ref double rcond, ref double work, ref int iwork, ref int info)
    {
        dpocon(ref uplo, ref n, ref a, ref lda, ref anorm, ref rcond, ref work, ref iwork, ref info);
    }

    public static void nmath_trmv(ref sbyte uplo, ref sbyte transa, ref sbyte diag, ref int n, ref double a, ref int lda, ref double b, ref int incx)
    {
        dtrmv(ref uplo, ref transa, ref diag, ref n, ref a, ref lda, ref b, ref incx);
    }

    public static void nmath_geqrf(ref int m, ref int n, ref double a,
                ref int lda, ref double tau, ref double work,
                ref int lwork, ref int info)
    {
        dgeqrf(ref m, ref n, ref a, ref lda, ref tau, ref work, ref lwork, ref info);
    }

    public static void nmath_geqp3(ref int m, ref int n, ref double a,
             ref int lda, ref int jpvt, ref double tau,
             ref double work, ref int lwork, ref int info)
    {
        dgeqp3(ref m, ref n, ref a, ref lda, ref jpvt, ref tau, ref work, ref lwork, ref info);
    }

    public static void nmath_ormqr(
        ref sbyte side, ref sbyte trans, ref int m, ref int n, ref int k,
        ref double a, ref int lda, ref double tau, ref double c, ref int ldc,
        ref double work, ref int lwork, ref int info)
    {
        dormqr(ref side, ref trans, ref m, ref n, ref k, ref a, ref lda,
                ref tau, ref c, ref ldc, ref work, ref lwork, ref info);
    }

    public static void nmath_orgqr(ref int m, ref int n, ref int k,
             ref double a, ref int lda, ref double tau,
             ref double work, ref int lwork, ref int info)
    {
        dorgqr(ref m, ref n, ref k, ref a, ref lda, ref tau, ref work, ref lwork, ref info);
    }

    public static void nmath_gesdd(ref sbyte jobz, ref int m, ref int n, ref double a,
            ref int lda, ref double s, ref double u, ref int ldu,
            ref double vt, ref int ldvt, ref double work, ref int lwork, ref int iwork, ref int info)
    {
        dgesdd(ref jobz, ref m, ref n, ref a, ref lda, ref s, ref u, ref ldu, ref vt,
                ref ldvt, ref work, ref lwork, ref iwork, ref info);
    }

    public static void nmath_gesvd(ref sbyte jobu, ref sbyte jobvt, ref int m, ref int n, ref double a,
            ref int lda, ref double s, ref double u, ref int ldu,
            ref double vt, ref int ldvt, ref double work,
            ref int lwork, ref int info)
    {
        dgesvd(ref jobu, ref jobvt, ref m, ref n, ref a, ref lda, ref s, ref u, ref ldu, ref vt,
                ref ldvt, ref work, ref lwork, ref info);
    }

    public static void nmath_tptrs(ref sbyte uplo, ref sbyte trans, ref sbyte diag,
             ref int n, ref int nrhs, ref double ap,
             ref double b, ref int ldb, ref int info)
    {
        dtptrs(ref uplo, ref trans, ref diag, ref n, ref nrhs, ref ap, ref b, ref ldb, ref info);
    }

    public static void nmath_tpcon(ref sbyte norm, ref sbyte uplo, ref sbyte diag,
            ref int n, ref double ap, ref double rcond, ref double work, ref int iwork,
            ref int info)
    {
        dtpcon(ref norm, ref uplo, ref diag, ref n, ref ap, ref rcond, ref work, ref iwork,
                ref info);
    }

    public static void nmath_tptri(ref sbyte uplo, ref sbyte diag, ref int n, ref double ap,
            ref int info)
    {
        dtptri(ref uplo, ref diag, ref n, ref ap, ref info);
    }

    public static void nmath_trcon(ref sbyte norm, ref sbyte uplo, ref sbyte diag, ref int n, ref double a, ref int lda,
             ref double rcond, ref double work, ref int iwork, ref int info)
    {
        dtrcon(ref norm, ref uplo, ref diag, ref n, ref a, ref lda, ref rcond, ref work, ref iwork, ref info);
    }

    public static void nmath_pbcon(ref sbyte uplo, ref int n, ref int kd,
             ref double ab, ref int ldab, ref double anorm, ref double rcond,
             ref double work, ref int iwork, ref int info)
    {
        dpbcon(ref uplo, ref n, ref kd, ref ab, ref ldab, ref anorm, ref rcond,
                ref work, ref iwork, ref info);
    }

    /// <summary>
    /// A least-squares or minimum-norm solve. b must have room for max(m, n) rows, and it returns
    /// the solution in its leading rows.
    /// </summary>
    public static void nmath_gels(ref sbyte trans, ref int m, ref int n, ref int nrhs,
            ref double a, ref int lda, ref double b, ref int ldb,
            ref double work, ref int lwork, ref int info)
    {
        dgels(ref trans, ref m, ref n, ref nrhs, ref a, ref lda, ref b, ref ldb,
                ref work, ref lwork, ref info);
    }


    public static void nmath_geevx(
            ref sbyte balanc, ref sbyte jobvl, ref sbyte jobvr, ref sbyte sense,
            ref int n, ref double a, ref int lda, ref double wr, ref double wi,
            ref double vl, ref int ldvl, ref double vr, ref int ldvr, ref int ilo,
            ref int ihi, ref double scale, ref double abnrm, ref double rconde,
            ref double rcondv, ref double work, ref int lwork,
            ref int iwork, ref int info)
    {
        dgeevx(ref balanc, ref jobvl, ref jobvr, ref sense, ref n, ref a, ref lda, ref wr, ref wi,
                ref vl, ref ldvl, ref vr, ref ldvr, ref ilo, ref ihi, ref scale, ref abnrm,
                ref rconde, ref rcondv, ref work, ref lwork, ref iwork, ref info);
    }

    public static void nmath_gebak(ref sbyte job, ref sbyte side, ref int n, ref int ilo, ref int ihi,
            ref double scale, ref int m, ref double v, ref int ldv, ref int info)
    {
        dgebak(ref job, ref side, ref n, ref ilo, ref ihi,
                ref scale, ref m, ref v, ref ldv, ref info);
    }

    public static void nmath_spevx(
            ref sbyte jobz, ref sbyte range, ref sbyte uplo, ref int n,
            ref double ap, ref double vl, ref double vu, ref int il, ref int iu,
            ref double abstol, ref int m, ref double w, ref double z, ref int ldz,
            ref double work, ref int iwork, ref int ifail, ref int info)
    {
        dspevx(ref jobz, ref range, ref uplo, ref n, ref ap, ref vl, ref vu, ref il,
                ref iu, ref abstol, ref m, ref w, ref z, ref ldz, ref work, ref iwork, ref ifail, ref info);
    }

    public static void nmath_geevx(
            ref sbyte balanc, ref sbyte jobvl, ref sbyte jobvr, ref sbyte sense,
            ref int n, ref FloatComplex a, ref int lda, ref FloatComplex w,
            ref FloatComplex vl, ref int ldvl, ref FloatComplex vr, ref int ldvr, ref int ilo,
            ref int ihi, ref float scale, ref float abnrm, ref float rconde,
            ref float rcondv,
            ref float rwork, ref int info)
    {
        // The complex eigen solver gets a fixed workspace of n*(n+4) elements rather than a
        // queried size. For example, n = 3 gives 21 elements. The buffer is allocated here, so
        // callers supply only rwork.
        int lwork = n * (n + 4);
        FloatComplex[] work = new FloatComplex[lwork];
        cgeevx(ref balanc, ref jobvl, ref jobvr, ref sense, ref n, ref a, ref lda, ref w,
                 ref vl, ref ldvl, ref vr, ref ldvr, ref ilo, ref ihi, ref scale, ref abnrm,
                 ref rconde, ref rcondv, ref work[0], ref lwork, ref rwork, ref info);
    }

    public static void nmath_gebak(ref sbyte job, ref sbyte side, ref int n, ref int ilo, ref int ihi,
            ref float scale, ref int m, ref FloatComplex v, ref int ldv, ref int info)
    {
        cgebak(ref job, ref side, ref n, ref ilo, ref ihi,
                ref scale, ref m, ref v, ref ldv, ref info);
    }

    public static void nmath_hpevx(
            ref sbyte jobz, ref sbyte range, ref sbyte uplo, ref int n,
            ref FloatComplex ap, ref float vl, ref float vu, ref int il, ref int iu,
            ref float abstol, ref int m, ref float w, ref FloatComplex z, ref int ldz,
            ref float rwork, ref int iwork, ref int ifail, ref int info)
    {
        // The complex work buffer is 2*n elements long and is allocated on every call. For
        // example, n = 4 gives 8 elements. rwork, iwork and ifail must still be sized by the
        // caller.
        int twoN = 2 * n;
        FloatComplex[] work = new FloatComplex[twoN];
        chpevx(ref jobz, ref range, ref uplo, ref n, ref ap, ref vl, ref vu, ref il,
                ref iu, ref abstol, ref m, ref w, ref z, ref ldz, ref work[0], ref rwork, ref iwork, ref ifail, ref info);
    }

    public static void nmath_tpmv(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n, ref FloatComplex a, ref FloatComplex x, ref int incx)
    {
        ctpmv(ref uplo, ref trans, ref diag, ref n, ref a, ref x, ref incx);
    }

    public static void nmath_axpy(ref int n, ref FloatComplex alpha, ref FloatComplex x, ref int incx, ref FloatComplex y, ref int incy)
    {
        caxpy(ref n, ref alpha, ref x, ref incx, ref y, ref incy);
    }

    public static void nmath_spmv(ref sbyte uplo, ref int n, ref FloatComplex alpha, ref FloatComplex ap, ref FloatComplex x, ref int incx, ref FloatComplex beta, ref FloatComplex y, ref int incy)
    {
        cspmv(ref uplo, ref n, ref alpha, ref ap, ref x, ref incx, ref beta, ref y, ref incy);
    }

    public static void nmath_gbmv(ref sbyte trans, ref int m, ref int n, ref int kl, ref int ku, ref FloatComplex alpha, ref FloatComplex a, ref int lda, ref FloatComplex x, ref int incx, ref FloatComplex beta, ref FloatComplex y, ref int incy)
    {
        cgbmv(ref trans, ref m, ref n, ref kl, ref ku, ref alpha, ref a, ref lda, ref x, ref incx, ref beta, ref y, ref incy);
    }

    /// <summary>
    /// The complex dot product without conjugation is written into pres, not returned, so pres must
    /// refer to writable storage.
    /// </summary>
    public static void nmath_dotu(ref FloatComplex pres, ref int n, ref FloatComplex x, ref int incx, ref FloatComplex y, ref int incy)
    {
        cdotu(ref pres, ref n, ref x, ref incx, ref y, ref incy);
    }



    public static void nmath_gttrf(ref int n, ref FloatComplex dl, ref FloatComplex d, ref FloatComplex du, ref FloatComplex du2, ref int ipiv, ref int info)
    {
        cgttrf(ref n, ref dl, ref d, ref du, ref du2, ref ipiv, ref info);
    }

    public static void nmath_gttrs(ref sbyte trans, ref int n, ref int nrhs, ref FloatComplex dl, ref FloatComplex d, ref FloatComplex du, ref FloatComplex du2, ref int ipiv, ref FloatComplex b, ref int ldb, ref int info)
    {
        cgttrs(ref trans, ref n, ref nrhs, ref dl, ref d, ref du, ref du2, ref ipiv, ref b, ref ldb, ref info);
    }

    public static void nmath_gtcon(ref sbyte norm, ref int n, ref FloatComplex dl, ref FloatComplex d, ref FloatComplex du, ref FloatComplex du2, ref int ipiv, ref float anorm, ref float rcond, ref int info)
    {
        // The complex condition estimators in this file each allocate 2*n complex scratch elements
        // themselves. With n = 0 the array is empty and taking work[0] throws
        // IndexOutOfRangeException before the native call is made.
        FloatComplex[] work = new FloatComplex[2 * n];
        cgtcon(ref norm, ref n, ref dl, ref d, ref du, ref du2, ref ipiv, ref anorm, ref rcond, ref work[0], ref info);
    }

    public static void nmath_pttrf(ref int n, ref float d, ref FloatComplex e, ref int info)
    {
        cpttrf(ref n, ref d, ref e, ref info);
    }

    public static void nmath_pttrs(ref sbyte uplo, ref int n, ref int nrhs, ref float d, ref FloatComplex e, ref FloatComplex b, ref int ldb, ref int info)
    {
        cpttrs(ref uplo, ref n, ref nrhs, ref d, ref e, ref b, ref ldb, ref info);
    }

    public static void nmath_ptcon(ref int n, ref float d, ref FloatComplex e, ref float anorm, ref float rcond, ref float rwork, ref int info)
    {
        cptcon(ref n, ref d, ref e, ref anorm, ref rcond, ref rwork, ref info);
    }

    public static void nmath_pptrf(ref sbyte uplo, ref int n, ref FloatComplex ap,
             ref int info)
    {
        cpptrf(ref uplo, ref n, ref ap, ref info);
    }

    public static void nmath_pptrs(ref sbyte uplo, ref int n, ref int nrhs,
             ref FloatComplex ap,
             ref FloatComplex b, ref int ldb, ref int info)
    {
        cpptrs(ref uplo, ref n, ref nrhs, ref ap, ref b, ref ldb, ref info);
    }

    public static void nmath_ppcon(ref sbyte uplo, ref int n, ref FloatComplex ap,
            ref float anorm, ref float rcond, ref float rwork, ref int info)
    {
        FloatComplex[] work = new FloatComplex[2 * n];
        cppcon(ref uplo, ref n, ref ap, ref anorm, ref rcond, ref work[0], ref rwork,
                 ref info);
    }

    public static void nmath_hpcon(ref sbyte uplo, ref int n, ref FloatComplex ap,
            ref int ipiv, ref float anorm, ref float rcond, ref int info)
    {
        FloatComplex[] work = new FloatComplex[2 * n];
        chpcon(ref uplo, ref n, ref ap, ref ipiv, ref anorm, ref rcond, ref work[0],
                 ref info);
    }

    public static void nmath_hptri(ref sbyte uplo, ref int n, ref FloatComplex ap,
             ref int ipiv, ref int info)
    {
        // The inverse routine needs n complex scratch elements, so n = 0 throws on work[0] in the
        // same way.
        FloatComplex[] work = new FloatComplex[n];
        chptri(ref uplo, ref n, ref ap, ref ipiv, ref work[0], ref info);
    }

    public static void nmath_sptrf(ref sbyte uplo, ref int n, ref FloatComplex ap,
            ref int ipiv, ref int info)
    {
        csptrf(ref uplo, ref n, ref ap, ref ipiv, ref info);
    }

    public static void nmath_sptrs(ref sbyte uplo, ref int n, ref int nrhs,
            ref FloatComplex ap, ref int ipiv,
             ref FloatComplex b, ref int ldb, ref int info)
    {
        csptrs(ref uplo, ref n, ref nrhs, ref ap, ref ipiv, ref b, ref ldb, ref info);
    }

    public static void nmath_pptri(ref sbyte uplo, ref int n, ref FloatComplex ap,
             ref int info)
    {
        cpptri(ref uplo, ref n, ref ap, ref info);
    }

    public static void nmath_hbmv(ref sbyte uplo, ref int n, ref int k,
            ref FloatComplex alpha, ref FloatComplex a, ref int lda,
             ref FloatComplex x,
             ref int incx, ref FloatComplex beta, ref FloatComplex y,
             ref int incy)
    {
        chbmv(ref uplo, ref n, ref k, ref alpha, ref a, ref lda, ref x, ref incx, ref beta,
                ref y, ref incy);
    }

    public static void nmath_hptrf(ref sbyte uplo, ref int n, ref FloatComplex ap,
            ref int ipiv, ref int info)
    {
        chptrf(ref uplo, ref n, ref ap, ref ipiv, ref info);
    }

    public static void nmath_hpmv(ref sbyte uplo, ref int n, ref FloatComplex alpha,
             ref FloatComplex ap, ref FloatComplex x, ref int incx,
             ref FloatComplex beta, ref FloatComplex y, ref int incy)
    {
        chpmv(ref uplo, ref n, ref alpha, ref ap, ref x, ref incx, ref beta, ref y,
                ref incy);
    }

    public static void nmath_hptrs(ref sbyte uplo, ref int n, ref int nrhs, ref FloatComplex ap,
            ref int ipiv, ref FloatComplex b, ref int ldb, ref int info)
    {
        chptrs(ref uplo, ref n, ref nrhs, ref ap, ref ipiv, ref b, ref ldb, ref info);
    }

    public static void nmath_gbtrf(ref int m, ref int n, ref int kl, ref int ku,
             ref FloatComplex ab, ref int ldab, ref int ipiv, ref int info)
    {
        cgbtrf(ref m, ref n, ref kl, ref ku, ref ab, ref ldab, ref ipiv, ref info);
    }
    public static void nmath_gbtrs(ref sbyte trans, ref int n, ref int kl, ref int ku,
             ref int nrhs, ref FloatComplex ab, ref int ldab, ref int ipiv,
             ref FloatComplex b, ref int ldb, ref int info)
    {
        cgbtrs(ref trans, ref n, ref kl, ref ku, ref nrhs, ref ab, ref ldab, ref ipiv,
                 ref b, ref ldb, ref info);
    }

    public static void nmath_gbcon(ref sbyte norm, ref int n, ref int kl, ref int ku,
            ref FloatComplex ab, ref int ldab, ref int ipiv, ref float anorm,
            ref float rcond, ref float rwork, ref int info)
    {
        FloatComplex[] work = new FloatComplex[2 * n];
        cgbcon(ref norm, ref n, ref kl, ref ku, ref ab, ref ldab, ref ipiv, ref anorm,
                 ref rcond, ref work[0], ref rwork, ref info);
    }

    public static void nmath_pbtrf(ref sbyte uplo, ref int n, ref int kd, ref FloatComplex ab,
            ref int ldab, ref int info)
    {
        cpbtrf(ref uplo, ref n, ref kd, ref ab, ref ldab, ref info);
    }

    public static void nmath_pbtrs(ref sbyte uplo, ref int n, ref int kd, ref int nrhs,
             ref FloatComplex ab, ref int ldab, ref FloatComplex b, ref int ldb,
             ref int info)
    {
        cpbtrs(ref uplo, ref n, ref kd, ref nrhs, ref ab, ref ldab, ref b, ref ldb, ref info);
    }

    public static void nmath_trmv(ref sbyte uplo, ref sbyte transa, ref sbyte diag, ref int n, ref FloatComplex a, ref int lda, ref FloatComplex b, ref int incx)
    {
        ctrmv(ref uplo, ref transa, ref diag, ref n, ref a, ref lda, ref b, ref incx);
    }

    /// <summary>
    /// The complex QR overloads size their own workspace, so unlike the real versions the signature
    /// has no work or lwork.
    /// </summary>
    public static void nmath_geqrf(ref int m, ref int n, ref FloatComplex a,
                ref int lda, ref FloatComplex tau,
                ref int info)
    {
        // This is a two-pass workspace call. Passing lwork = -1 asks the routine only to report
        // its preferred work size, which comes back in the real part of the first work element.
        // Nothing is factorized on this first pass.
        FloatComplex[] ret_work = new FloatComplex[1];
        int lwork = -1;
        cgeqrf(ref m, ref n, ref a, ref lda, ref tau, ref ret_work[0], ref lwork, ref info);
        // The reported size arrives as a floating-point value and is truncated to an int here. The
        // second call then does the real work with a buffer of exactly that length.
        lwork = (int)ret_work[0].Real;
        FloatComplex[] work = new FloatComplex[lwork];
        // a and tau are overwritten only by this call. If the size query set info to an error,
        // that value is replaced by the result of this call.
        cgeqrf(ref m, ref n, ref a, ref lda, ref tau, ref work[0], ref lwork, ref info);
    }

    /// <summary>
    /// rwork must hold at least 2*n reals from the caller. jpvt entries that are nonzero on input
    /// fix those columns up front.
    /// </summary>
    public static void nmath_geqp3(ref int m, ref int n, ref FloatComplex a,
             ref int lda, ref int jpvt, ref FloatComplex tau,
             ref float rwork, ref int info)
    {
        FloatComplex[] ret_work = new FloatComplex[1];
        int lwork = -1;
        // This is the size query pass. The factorization happens in the second call.
        cgeqp3(ref m, ref n, ref a, ref lda, ref jpvt, ref tau, ref ret_work[0], ref lwork,
                ref rwork, ref info);
        lwork = (int)ret_work[0].Real;
        FloatComplex[] work = new FloatComplex[lwork];
        cgeqp3(ref m, ref n, ref a, ref lda, ref jpvt, ref tau, ref work[0], ref lwork,
                ref rwork,
                 ref info);
    }

    /// <summary>
    /// Same workspace query as the other complex wrappers, plus a fallback for a reported size of
    /// zero.
    /// </summary>
    public static void nmath_unmqr(ref sbyte side, ref sbyte trans, ref int m, ref int n, ref int k,
             ref FloatComplex a, ref int lda, ref FloatComplex tau, ref FloatComplex c,
             ref int ldc, ref int info)
    {
        FloatComplex[] ret_work = new FloatComplex[1];
        int lwork = -1;
        // The first call only reports the preferred workspace size and leaves c unchanged.
        cunmqr(ref side, ref trans, ref m, ref n, ref k, ref a, ref lda, ref tau, ref c, ref ldc,
                ref ret_work[0], ref lwork, ref info);
        lwork = (int)ret_work[0].Real;
        // A size of zero from the query is not used as is: the buffer is instead sized from the
        // dimension that is not being multiplied, at BLOCKSIZE elements per row or column. For
        // example, with side 'L', n = 10 and BLOCKSIZE 64, lwork becomes 640.
        if (lwork == 0)
        {
            // side is an sbyte, so this compares it with the character code of 'L'. Any other
            // value, including a lower-case 'l', takes the right-side branch.
            if (side == 'L')
            {
                lwork = n * BLOCKSIZE;
            }
            else
            {
                lwork = m * BLOCKSIZE;
            }
        }
        FloatComplex[] work = new FloatComplex[lwork];
        cunmqr(ref side, ref trans, ref m, ref n, ref k, ref a, ref lda, ref tau, ref c, ref ldc,
                ref work[0], ref lwork, ref info);
    }

    /// <summary>
    /// The queried size is used for the pass that overwrites a with Q.
    /// </summary>
    public static void nmath_ungqr(ref int m, ref int n, ref int k, ref FloatComplex a,
             ref int lda, ref FloatComplex tau, ref int info)
    {
        FloatComplex[] ret_work = new FloatComplex[1];
        int lwork = -1;
        cungqr(ref m, ref n, ref k, ref a, ref lda, ref tau, ref ret_work[0], ref lwork, ref info);
        lwork = (int)ret_work[0].Real;
        FloatComplex[] work = new FloatComplex[lwork];
        cungqr(ref m, ref n, ref k, ref a, ref lda, ref tau, ref work[0], ref lwork, ref info);
    }

    /// <summary>
    /// rwork and iwork must still be sized by the caller for the chosen jobz. Only the complex work
    /// buffer is queried and allocated here.
    /// </summary>
    public static void nmath_gesdd(ref sbyte jobz, ref int m, ref int n, ref FloatComplex a,
            ref int lda, ref float s, ref FloatComplex u, ref int ldu,
            ref FloatComplex vt, ref int ldvt, ref float rwork, ref int iwork, ref int info)
    {
        int lwork = -1;
        FloatComplex[] ret_work = new FloatComplex[1];
        cgesdd(ref jobz, ref m, ref n, ref a, ref lda, ref s, ref u, ref ldu, ref vt,
                ref ldvt, ref ret_work[0], ref lwork, ref rwork, ref iwork, ref info);
        lwork = (int)ret_work[0].Real;
        FloatComplex[] work = new FloatComplex[lwork];
        cgesdd(ref jobz, ref m, ref n, ref a, ref lda, ref s, ref u, ref ldu, ref vt,
                ref ldvt, ref work[0], ref lwork, ref rwork, ref iwork, ref info);
    }

    /// <summary>
    /// The queried workspace is allocated fresh on every call, so it is never shared between calls.
    /// </summary>
    public static void nmath_gesvd(ref sbyte jobu, ref sbyte jobvt, ref int m, ref int n, ref FloatComplex a,
            ref int lda, ref float s, ref FloatComplex u, ref int ldu,
            ref FloatComplex vt, ref int ldvt, ref float rwork, ref int info)
    {
        int lwork = -1;
        FloatComplex[] ret_work = new FloatComplex[1];
        cgesvd(ref jobu, ref jobvt, ref m, ref n, ref a, ref lda, ref s, ref u, ref ldu, ref vt,
                ref ldvt, ref ret_work[0], ref lwork, ref rwork, ref info);
        lwork = (int)ret_work[0].Real;
        FloatComplex[] work = new FloatComplex[lwork];
        cgesvd(ref jobu, ref jobvt, ref m, ref n, ref a, ref lda, ref s, ref u, ref ldu, ref vt,
                ref ldvt, ref work[0], ref lwork, ref rwork, ref info);
    }

    public static void nmath_tptrs(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n,
             ref int nrhs, ref FloatComplex ap, ref FloatComplex b, ref int ldb,
             ref int info)
    {
        ctptrs(ref uplo, ref trans, ref diag, ref n, ref nrhs, ref ap, ref b, ref ldb, ref info);
    }

    public static void nmath_tpcon(ref sbyte norm, ref sbyte uplo, ref sbyte diag, ref int n,
            ref FloatComplex ap, ref float rcond, ref float rwork, ref int info)
    {
        FloatComplex[] work = new FloatComplex[2 * n];
        ctpcon(ref norm, ref uplo, ref diag, ref n, ref ap, ref rcond, ref work[0], ref rwork,
                 ref info);
    }

    public static void nmath_tptri(ref sbyte uplo, ref sbyte diag, ref int n, ref FloatComplex ap,
            ref int info)
    {
        ctptri(ref uplo, ref diag, ref n, ref ap, ref info);
    }

    public static void nmath_pbcon(ref sbyte uplo, ref int n, ref int kd,
             ref FloatComplex ab, ref int ldab, ref float anorm,
             ref float rcond, ref float rwork, ref int info)
    {
        FloatComplex[] work = new FloatComplex[2 * n];
        cpbcon(ref uplo, ref n, ref kd, ref ab, ref ldab, ref anorm,
                ref rcond, ref work[0], ref rwork, ref info);
    }

    /// <summary>
    /// lda is taken by value and passed to the native routine by reference to a local copy; ilo
    /// and ihi return the balancing range it computes.
    /// </summary>
    public static void nmath_gebal(ref sbyte job, ref int n, ref DoubleComplex a,
            int lda, ref int ilo, ref int ihi, ref double scale, ref int info)
    {
        zgebal(ref job, ref n, ref a, ref lda, ref ilo, ref ihi, ref scale, ref info);
    }

    /// <summary>
    /// A workspace query followed by reduction to Hessenberg form. ilo and ihi select the active
    /// block from balancing.
    /// </summary>
    public static void nmath_gehrd(ref int n, int ilo, int ihi,
           ref DoubleComplex a, int lda, ref DoubleComplex tau, ref int info)
    {
        int lwork = -1;
        DoubleComplex[] ret_work = new DoubleComplex[1];
        zgehrd(ref n, ref ilo, ref ihi, ref a, ref lda, ref tau, ref ret_work[0],
                ref lwork, ref info);
        lwork = (int)ret_work[0].Real;
        DoubleComplex[] work = new DoubleComplex[lwork];
        zgehrd(ref n, ref ilo, ref ihi, ref a, ref lda, ref tau, ref work[0], ref lwork,
                ref info);
    }

    /// <summary>
    /// Overwrites a, which holds the output of gehrd, with the unitary matrix Q, using the queried
    /// workspace size.
    /// </summary>
    public static void nmath_unghr(int n, int ilo, int ihi, ref DoubleComplex a, int lda,
             ref DoubleComplex tau, ref int info)
    {
        int lwork = -1;
        DoubleComplex[] ret_work = new DoubleComplex[1];
        zunghr(ref n, ref ilo, ref ihi, ref a, ref lda, ref tau, ref ret_work[0], ref lwork,
                ref info);
        lwork = (int)ret_work[0].Real;
        DoubleComplex[] work = new DoubleComplex[lwork];
        zunghr(ref n, ref ilo, ref ihi, ref a, ref lda, ref tau, ref work[0], ref lwork,
                ref info);
    }

    /// <summary>
    /// The Schur factorization of a Hessenberg matrix, with the workspace size queried first. w
    /// receives the eigenvalues.
    /// </summary>
    public static void nmath_hseqr(ref sbyte job, ref sbyte compz, ref int n, int ilo,
            int ihi, ref DoubleComplex h, int ldh, ref DoubleComplex w,
            ref DoubleComplex z, int ldz, ref int info)
    {
        int lwork = -1;
        DoubleComplex[] ret_work = new DoubleComplex[1];
        zhseqr(ref job, ref compz, ref n, ref ilo, ref ihi, ref h, ref ldh, ref w, ref z,
                ref ldz, ref ret_work[0], ref lwork, ref info);
        lwork = (int)ret_work[0].Real;
        DoubleComplex[] work = new DoubleComplex[lwork];
        zhseqr(ref job, ref compz, ref n, ref ilo, ref ihi, ref h, ref ldh, ref w, ref z,
                ref ldz, ref work[0], ref lwork, ref info);
    }

    /// <summary>
    /// Eigenvectors of the upper-triangular T from hseqr. The scratch is allocated here and sized
    /// from n.
    /// </summary>
    public static void nmath_trevc(ref sbyte side, ref sbyte howmny, nint select,
            ref int n, ref DoubleComplex t, int ldt, ref DoubleComplex vl,
            int ldvl, ref DoubleComplex vr, int ldvr, int mm, ref int m, ref int info)
    {
        // Both scratch arrays are sized from n here: rwork has n doubles and work has 2*n complex
        // values. For example, n = 5 gives 5 and 10. mm and the vl and vr buffers remain the
        // caller's responsibility.
        double[] rwork = new double[n];
        DoubleComplex[] work = new DoubleComplex[2 * n];
        // select already holds the address of the caller's array and is handed to the native
        // routine as that address.
        ztrevc(ref side, ref howmny, select, ref n, ref t, ref ldt, ref vl, ref ldvl,
                 ref vr, ref ldvr, ref mm, ref m, ref work[0], ref rwork[0], ref info);
    }

    public static void nmath_geevx(
            ref sbyte balanc, ref sbyte jobvl, ref sbyte jobvr, ref sbyte sense,
            ref int n, ref DoubleComplex a, ref int lda, ref DoubleComplex w,
            ref DoubleComplex vl, ref int ldvl, ref DoubleComplex vr, ref int ldvr, ref int ilo,
            ref int ihi, ref double scale, ref double abnrm, ref double rconde,
            ref double rcondv,
            ref double rwork, ref int info)
    {
        // Uses the same fixed sizing as the single-precision complex overload: n*(n+4) elements,
        // so n = 10 gives 140.
        int lwork = n * (n + 4);
        DoubleComplex[] work = new DoubleComplex[lwork];
        zgeevx(ref balanc, ref jobvl, ref jobvr, ref sense, ref n, ref a, ref lda, ref w,
                 ref vl, ref ldvl, ref vr, ref ldvr, ref ilo, ref ihi, ref scale, ref abnrm,
                 ref rconde, ref rcondv, ref work[0], ref lwork, ref rwork, ref info);
    }

    public static void nmath_gebak(ref sbyte job, ref sbyte side, ref int n, ref int ilo, ref int ihi,
            ref double scale, ref int m, ref DoubleComplex v, ref int ldv, ref int info)
    {
        zgebak(ref job, ref side, ref n, ref ilo, ref ihi,
                ref scale, ref m, ref v, ref ldv, ref info);
    }

    public static void nmath_hpevx(
            ref sbyte jobz, ref sbyte range, ref sbyte uplo, ref int n,
            ref DoubleComplex ap, ref double vl, ref double vu, ref int il, ref int iu,
            ref double abstol, ref int m, ref double w, ref DoubleComplex z, ref int ldz,
            ref double rwork, ref int iwork, ref int ifail, ref int info)
    {
        // Same 2*n complex scratch as the single-precision version. Only the complex workspace is
        // managed here.
        int twoN = 2 * n;
        DoubleComplex[] cwork = new DoubleComplex[twoN];
        zhpevx(ref jobz, ref range, ref uplo, ref n, ref ap, ref vl, ref vu, ref il,
                ref iu, ref abstol, ref m, ref w, ref z, ref ldz, ref cwork[0], ref rwork,
                 ref iwork, ref ifail, ref info);
    }

    public static void nmath_tpmv(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n, ref DoubleComplex a, ref DoubleComplex x, ref int incx)
    {
        ztpmv(ref uplo, ref trans, ref diag, ref n, ref a, ref x, ref incx);
    }

    public static void nmath_axpy(ref int n, ref DoubleComplex alpha, ref DoubleComplex x, ref int incx, ref DoubleComplex y, ref int incy)
    {
        zaxpy(ref n, ref alpha, ref x, ref incx, ref y, ref incy);
    }

    public static void nmath_spmv(ref sbyte uplo, ref int n, ref DoubleComplex alpha, ref DoubleComplex ap, ref DoubleComplex x, ref int incx, ref DoubleComplex beta, ref DoubleComplex y, ref int incy)
    {
        zspmv(ref uplo, ref n, ref alpha, ref ap, ref x, ref incx, ref beta, ref y, ref incy);
    }

    public static void nmath_gbmv(ref sbyte trans, ref int m, ref int n, ref int kl, ref int ku, ref DoubleComplex alpha, ref DoubleComplex a, ref int lda, ref DoubleComplex x, ref int incx, ref DoubleComplex beta, ref DoubleComplex y, ref int incy)
    {
        zgbmv(ref trans, ref m, ref n, ref kl, ref ku, ref alpha, ref a, ref lda, ref x, ref incx, ref beta, ref y, ref incy);
    }

    /// <summary>
    /// Same out-argument pattern as the single-precision overload. The unconjugated product lands
    /// in pres.
    /// </summary>
    public static void nmath_dotu(ref DoubleComplex pres, ref int n, ref DoubleComplex x, ref int incx, ref DoubleComplex y, ref int incy)
    {
        zdotu(ref pres, ref n, ref x, ref incx, ref y, ref incy);
    }



    public static void nmath_gttrf(ref int n, ref DoubleComplex dl, ref DoubleComplex d, ref DoubleComplex du, ref DoubleComplex du2, ref int ipiv, ref int info)
    {
        zgttrf(ref n, ref dl, ref d, ref du, ref du2, ref ipiv, ref info);
    }

    public static void nmath_gttrs(ref sbyte trans, ref int n, ref int nrhs, ref DoubleComplex dl, ref DoubleComplex d, ref DoubleComplex du, ref DoubleComplex du2, ref int ipiv, ref DoubleComplex b, ref int ldb, ref int info)
    {
        zgttrs(ref trans, ref n, ref nrhs, ref dl, ref d, ref du, ref du2, ref ipiv, ref b, ref ldb, ref info);
    }

    public static void nmath_gtcon(ref sbyte norm, ref int n, ref DoubleComplex dl, ref DoubleComplex d, ref DoubleComplex du, ref DoubleComplex du2, ref int ipiv, ref double anorm, ref double rcond, ref int info)
    {
        DoubleComplex[] work = new DoubleComplex[2 * n];
        zgtcon(ref norm, ref n, ref dl, ref d, ref du, ref du2, ref ipiv, ref anorm, ref rcond, ref work[0], ref info);
    }

    public static void nmath_pttrf(ref int n, ref double d, ref DoubleComplex e, ref int info)
    {
        zpttrf(ref n, ref d, ref e, ref info);
    }

    public static void nmath_pttrs(ref sbyte uplo, ref int n, ref int nrhs, ref double d, ref DoubleComplex e, ref DoubleComplex b, ref int ldb, ref int info)
    {
        zpttrs(ref uplo, ref n, ref nrhs, ref d, ref e, ref b, ref ldb, ref info);
    }

    public static void nmath_ptcon(ref int n, ref double d, ref DoubleComplex e, ref double anorm, ref double rcond, ref double rwork, ref int info)
    {
        zptcon(ref n, ref d, ref e, ref anorm, ref rcond, ref rwork, ref info);
    }

    public static void nmath_pptrf(ref sbyte uplo, ref int n, ref DoubleComplex ap,
             ref int info)
    {
        zpptrf(ref uplo, ref n, ref ap, ref info);
    }

    public static void nmath_pptrs(ref sbyte uplo, ref int n, ref int nrhs,
             ref DoubleComplex ap,
             ref DoubleComplex b, ref int ldb, ref int info)
    {
        zpptrs(ref uplo, ref n, ref nrhs, ref ap, ref b, ref ldb, ref info);
    }

    public static void nmath_ppcon(ref sbyte uplo, ref int n, ref DoubleComplex ap,
            ref double anorm, ref double rcond, ref double rwork, ref int info)
    {
        DoubleComplex[] work = new DoubleComplex[2 * n];
        zppcon(ref uplo, ref n, ref ap, ref anorm, ref rcond, ref work[0], ref rwork,
                ref info);
    }

    public static void nmath_hpcon(ref sbyte uplo, ref int n, ref DoubleComplex ap,
            ref int ipiv, ref double anorm, ref double rcond, ref int info)
    {
        DoubleComplex[] work = new DoubleComplex[2 * n];
        zhpcon(ref uplo, ref n, ref ap, ref ipiv, ref anorm, ref rcond, ref work[0],
                ref info);
    }

    public static void nmath_hptri(ref sbyte uplo, ref int n, ref DoubleComplex ap,
             ref int ipiv, ref int info)
    {
        DoubleComplex[] work = new DoubleComplex[n];
        zhptri(ref uplo, ref n, ref ap, ref ipiv, ref work[0], ref info);
    }

    public static void nmath_sptrf(ref sbyte uplo, ref int n, ref DoubleComplex ap,
            ref int ipiv, ref int info)
    {
        zsptrf(ref uplo, ref n, ref ap, ref ipiv, ref info);
    }

    public static void nmath_sptrs(ref sbyte uplo, ref int n, ref int nrhs,
            ref DoubleComplex ap, ref int ipiv,
             ref DoubleComplex b, ref int ldb, ref int info)
    {
        zsptrs(ref uplo, ref n, ref nrhs, ref ap, ref ipiv, ref b, ref ldb, ref info);
    }

    public static void nmath_pptri(ref sbyte uplo, ref int n, ref DoubleComplex ap,
             ref int info)
    {
        zpptri(ref uplo, ref n, ref ap, ref info);
    }

    public static void nmath_hbmv(ref sbyte uplo, ref int n, ref int k,
            ref DoubleComplex alpha, ref DoubleComplex a, ref int lda,
             ref DoubleComplex x,
             ref int incx, ref DoubleComplex beta, ref DoubleComplex y,
             ref int incy)
    {
        zhbmv(ref uplo, ref n, ref k, ref alpha, ref a, ref lda, ref x, ref incx, ref beta,
                ref y, ref incy);
    }

    public static void nmath_hptrf(ref sbyte uplo, ref int n, ref DoubleComplex ap,
            ref int ipiv, ref int info)
    {
        zhptrf(ref uplo, ref n, ref ap, ref ipiv, ref info);
    }

    public static void nmath_hpmv(ref sbyte uplo, ref int n, ref DoubleComplex alpha,
             ref DoubleComplex ap, ref DoubleComplex x, ref int incx,
             ref DoubleComplex beta, ref DoubleComplex y, ref int incy)
    {
        zhpmv(ref uplo, ref n, ref alpha, ref ap, ref x, ref incx, ref beta, ref y,
                ref incy);
    }

    public static void nmath_hptrs(ref sbyte uplo, ref int n, ref int nrhs, ref DoubleComplex ap,
            ref int ipiv, ref DoubleComplex b, ref int ldb, ref int info)
    {
        zhptrs(ref uplo, ref n, ref nrhs, ref ap, ref ipiv, ref b, ref ldb, ref info);
    }

    public static void nmath_spcon(ref sbyte uplo, ref int n, ref DoubleComplex ap,
            ref int ipiv, ref double anorm, ref double rcond, ref int info)
    {
        DoubleComplex[] work = new DoubleComplex[2 * n];
        zspcon(ref uplo, ref n, ref ap, ref ipiv, ref anorm, ref rcond, ref work[0],
                 ref info);
    }

    public static void nmath_sptri(ref sbyte uplo, ref int n, ref DoubleComplex ap,
             ref int ipiv, ref int info)
    {
        DoubleComplex[] work = new DoubleComplex[n];
        zsptri(ref uplo, ref n, ref ap, ref ipiv, ref work[0], ref info);
    }

    public static void nmath_gbtrf(ref int m, ref int n, ref int kl, ref int ku,
             ref DoubleComplex ab, ref int ldab, ref int ipiv, ref int info)
    {
        zgbtrf(ref m, ref n, ref kl, ref ku, ref ab, ref ldab, ref ipiv, ref info);
    }
    public static void nmath_gbtrs(ref sbyte trans, ref int n, ref int kl, ref int ku,
             ref int nrhs, ref DoubleComplex ab, ref int ldab, ref int ipiv,
             ref DoubleComplex b, ref int ldb, ref int info)
    {
        zgbtrs(ref trans, ref n, ref kl, ref ku, ref nrhs, ref ab, ref ldab, ref ipiv,
                 ref b, ref ldb, ref info);
    }

    public static void nmath_gbcon(ref sbyte norm, ref int n, ref int kl, ref int ku,
            ref DoubleComplex ab, ref int ldab, ref int ipiv, ref double anorm,
            ref double rcond, ref double rwork, ref int info)
    {
        DoubleComplex[] work = new DoubleComplex[2 * n];
        zgbcon(ref norm, ref n, ref kl, ref ku, ref ab, ref ldab, ref ipiv, ref anorm,
                 ref rcond, ref work[0], ref rwork, ref info);
    }

    public static void nmath_pbtrf(ref sbyte uplo, ref int n, ref int kd, ref DoubleComplex ab,
            ref int ldab, ref int info)
    {
        zpbtrf(ref uplo, ref n, ref kd, ref ab, ref ldab, ref info);
    }

    public static void nmath_pbtrs(ref sbyte uplo, ref int n, ref int kd, ref int nrhs,
             ref DoubleComplex ab, ref int ldab, ref DoubleComplex b, ref int ldb,
             ref int info)
    {
        zpbtrs(ref uplo, ref n, ref kd, ref nrhs, ref ab, ref ldab, ref b, ref ldb, ref info);
    }

    public static void nmath_trmv(ref sbyte uplo, ref sbyte transa, ref sbyte diag, ref int n, ref DoubleComplex a, ref int lda, ref DoubleComplex b, ref int incx)
    {
        ztrmv(ref uplo, ref transa, ref diag, ref n, ref a, ref lda, ref b, ref incx);
    }

    public static void nmath_geqrf(ref int m, ref int n, ref DoubleComplex a,
                ref int lda, ref DoubleComplex tau,
                ref int info)
    {
        DoubleComplex[] ret_work = new DoubleComplex[1];
        int lwork = -1;
        zgeqrf(ref m, ref n, ref a, ref lda, ref tau, ref ret_work[0], ref lwork, ref info);
        lwork = (int)ret_work[0].Real;
        DoubleComplex[] work = new DoubleComplex[lwork];
        zgeqrf(ref m, ref n, ref a, ref lda, ref tau, ref work[0], ref lwork, ref info);
    }

    public static void nmath_geqp3(ref int m, ref int n, ref DoubleComplex a,
             ref int lda, ref int jpvt, ref DoubleComplex tau,
             ref double rwork, ref int info)
    {
        DoubleComplex[] ret_work = new DoubleComplex[1];
        int lwork = -1;
        zgeqp3(ref m, ref n, ref a, ref lda, ref jpvt, ref tau, ref ret_work[0], ref lwork,
                ref rwork, ref info);
        lwork = (int)ret_work[0].Real;
        DoubleComplex[] work = new DoubleComplex[lwork];
        zgeqp3(ref m, ref n, ref a, ref lda, ref jpvt, ref tau, ref work[0], ref lwork,
                ref rwork,
                 ref info);
    }

    /// <summary>
    /// Unlike the single-precision overload, this one never queries the native routine for a size.
    /// </summary>
    public static void nmath_unmqr(ref sbyte side, ref sbyte trans, ref int m, ref int n, ref int k,
             ref DoubleComplex a, ref int lda, ref DoubleComplex tau, ref DoubleComplex c,
             ref int ldc, ref int info)
    {
        // This overload runs no size query. The workspace is always sized as BLOCKSIZE times n for
        // a left-side multiply, or times m otherwise. For example, m = 8, n = 5 and side 'L' gives
        // 320 elements.
        int lwork = 0;
        if (side == 'L')
        {
            lwork = n * BLOCKSIZE;
        }
        else
        {
            lwork = m * BLOCKSIZE;
        }
        DoubleComplex[] work = new DoubleComplex[lwork];
        zunmqr(ref side, ref trans, ref m, ref n, ref k, ref a, ref lda, ref tau, ref c, ref ldc,
                ref work[0], ref lwork, ref info);
    }

    /// <summary>
    /// The workspace size is queried before the call that builds Q in place.
    /// </summary>
    public static void nmath_ungqr(ref int m, ref int n, ref int k, ref DoubleComplex a,
             ref int lda, ref DoubleComplex tau, ref int info)
    {
        DoubleComplex[] ret_work = new DoubleComplex[1];
        int lwork = -1;
        zungqr(ref m, ref n, ref k, ref a, ref lda, ref tau, ref ret_work[0], ref lwork, ref info);
        lwork = (int)ret_work[0].Real;
        DoubleComplex[] work = new DoubleComplex[lwork];
        zungqr(ref m, ref n, ref k, ref a, ref lda, ref tau, ref work[0], ref lwork, ref info);
    }

    /// <summary>
    /// Uses the same query-then-run pattern as the single-precision complex SVD.
    /// </summary>
    public static void nmath_gesdd(ref sbyte jobz, ref int m, ref int n, ref DoubleComplex a,
            ref int lda, ref double s, ref DoubleComplex u, ref int ldu,
            ref DoubleComplex vt, ref int ldvt, ref double rwork, ref int iwork, ref int info)
    {
        int lwork = -1;
        DoubleComplex[] ret_work = new DoubleComplex[1];
        zgesdd(ref jobz, ref m, ref n, ref a, ref lda, ref s, ref u, ref ldu, ref vt,
                ref ldvt, ref ret_work[0], ref lwork, ref rwork, ref iwork, ref info);
        lwork = (int)ret_work[0].Real;
        DoubleComplex[] work = new DoubleComplex[lwork];
        zgesdd(ref jobz, ref m, ref n, ref a, ref lda, ref s, ref u, ref ldu, ref vt,
                ref ldvt, ref work[0], ref lwork, ref rwork, ref iwork, ref info);
    }

    /// <summary>
    /// The first call reports the size and the second call computes s, u and vt.
    /// </summary>
    public static void nmath_gesvd(ref sbyte jobu, ref sbyte jobvt, ref int m, ref int n, ref DoubleComplex a,
            ref int lda, ref double s, ref DoubleComplex u, ref int ldu,
            ref DoubleComplex vt, ref int ldvt, ref double rwork, ref int info)
    {
        int lwork = -1;
        DoubleComplex[] ret_work = new DoubleComplex[1];
        zgesvd(ref jobu, ref jobvt, ref m, ref n, ref a, ref lda, ref s, ref u, ref ldu, ref vt,
                ref ldvt, ref ret_work[0], ref lwork, ref rwork, ref info);
        lwork = (int)ret_work[0].Real;
        DoubleComplex[] work = new DoubleComplex[lwork];
        zgesvd(ref jobu, ref jobvt, ref m, ref n, ref a, ref lda, ref s, ref u, ref ldu, ref vt,
                ref ldvt, ref work[0], ref lwork, ref rwork, ref info);
    }

    public static void nmath_tptrs(ref sbyte uplo, ref sbyte trans, ref sbyte diag, ref int n,
             ref int nrhs, ref DoubleComplex ap, ref DoubleComplex b, ref int ldb,
             ref int info)
    {
        ztptrs(ref uplo, ref trans, ref diag, ref n, ref nrhs, ref ap, ref b, ref ldb, ref info);
    }

    public static void nmath_tpcon(ref sbyte norm, ref sbyte uplo, ref sbyte diag, ref int n,
            ref DoubleComplex ap, ref double rcond, ref double rwork, ref int info)
    {
        DoubleComplex[] work = new DoubleComplex[2 * n];
        ztpcon(ref norm, ref uplo, ref diag, ref n, ref ap, ref rcond, ref work[0], ref rwork,
                 ref info);
    }

    public static void nmath_tptri(ref sbyte uplo, ref sbyte diag, ref int n, ref DoubleComplex ap,
            ref int info)
    {
        ztptri(ref uplo, ref diag, ref n, ref ap, ref info);
    }

    public static void nmath_pbcon(ref sbyte uplo, ref int n, ref int kd,
             ref DoubleComplex ab, ref int ldab, ref double anorm,
             ref double rcond, ref double rwork, ref int info)
    {
        DoubleComplex[] work = new DoubleComplex[2 * n];
        zpbcon(ref uplo, ref n, ref kd, ref ab, ref ldab, ref anorm,
                ref rcond, ref work[0], ref rwork, ref info);
    }

    /// <summary>
    /// Solves A·X = B for a symmetric positive-definite A in one native call. a is overwritten with
    /// its Cholesky factor and b with the solution, both starting at the blocks' offsets. The
    /// native info value is returned unchanged: zero means success, and a positive value is the
    /// order of a leading minor that is not positive definite.
    /// </summary>
    public static int SolveSymPd(
            sbyte uplo, int n, int nrhs,
            DoubleDataBlock a, int lda, DoubleDataBlock b, int ldb)
    {
        int info = 0;
        // Passing a reference to Data[Offset] gives the native code the address of the first
        // element used. lda and ldb must describe the layout from that point on, or the native
        // code reads outside the intended region.
        dposv(ref uplo, ref n, ref nrhs, ref a.Data[a.Offset], ref lda, ref b.Data[b.Offset],
                ref ldb, ref info);
        return info;
    }

    /// <summary>
    /// Divides A by B element by element and stores the quotient back into B, so B's original
    /// values are lost. A zero divisor is replaced by epsilon. For example, 2 / 0 gives 2 / 1e-09 =
    /// 2e9.
    /// </summary>
    public static void SafeDivide(
            int rows, int cols,
            DoubleDataBlock AData, int ARowStride, int AColStride,
            DoubleDataBlock BData, int BRowStride, int BColStride)
    {
        // Element (i, j) is found at i*RowStride + j*ColStride. For example, a row-major 3×4 block
        // with strides 4 and 1 puts (2, 3) at 11.
        for (int i = 0; i < rows; ++i)
        {
            for (int j = 0; j < cols; ++j)
            {
                // Despite its name, aval holds the divisor taken from B, not a value from A.
                double aval = BData[i * BRowStride + j * BColStride];
                // Only an exact 0.0 is replaced; negative zero also compares equal and is
                // replaced. A tiny nonzero divisor such as 1e-300 is kept and can produce
                // infinity. A NaN divisor is kept and gives NaN.
                aval = (aval == 0.0 ? epsilon : aval);
                // The read from B above happens before this write to the same index, so the
                // in-place overwrite is safe element by element.
                BData[i * BRowStride + j * BColStride] = AData[i * ARowStride + j * AColStride] / aval;
            }
        }
    }

    /// <summary>
    /// Same division rule as the two-block overload, but the quotient A/B goes to C and leaves A
    /// and B intact. When C shares storage and strides with A or B, the result is in place.
    /// </summary>
    public static void SafeDivide(
            int rows, int cols,
            DoubleDataBlock AData, int ARowStride, int AColStride,
            DoubleDataBlock BData, int BRowStride, int BColStride,
            DoubleDataBlock CData, int CRowStride, int CColStride)
    {
        for (int i = 0; i < rows; ++i)
        {
            for (int j = 0; j < cols; ++j)
            {
                // A zero divisor from B becomes epsilon. For example, -3 / 0 gives -3e9.
                double aval = BData[i * BRowStride + j * BColStride];
                aval = (aval == 0.0 ? epsilon : aval);
                CData[i * CRowStride + j * CColStride] = AData[i * ARowStride + j * AColStride] / aval;
            }
        }
    }

    /// <summary>
    /// Array version of the safe division. len is checked against all three arrays first, so
    /// nothing is written when any of them is too short. A negative len skips the loop and writes
    /// nothing.
    /// </summary>
    public static void SafeDivide(int len, double[] A, double[] B, double[] C)
    {
        // This check covers only too-short arrays. A null array reaches the Length access and
        // throws NullReferenceException instead.
        if (len > B.Length || len > C.Length || len > A.Length)
            throw new ArgumentException("Arrays do not have enough elements.");

        for (int i = 0; i < len; ++i)
        {
            double aval = B[i];
            // An exact zero divisor becomes epsilon = 1e-09. For example, A[i] = 5 and B[i] = 0
            // give C[i] = 5e9.
            aval = (aval == 0.0 ? epsilon : aval);
            C[i] = A[i] / aval;
        }
    }

    /// <summary>
    /// Clamps every negative element in the strided block to zero in place. Zero, positive and NaN
    /// values are left unchanged, because NaN &lt; 0 is false.
    /// </summary>
    public static void MakeNonNegative(int rows, int cols, DoubleDataBlock AData, int ARowStride, int AColStride)
    {
        // The strides allow any layout. For example, a column-major block with row stride 1 and
        // column stride 5 puts (1, 2) at index 11.
        for (int i = 0; i < rows; ++i)
        {
            for (int j = 0; j < cols; ++j)
            {
                double aval = AData[i * ARowStride + j * AColStride];

                // -0.0 is not less than 0.0, so negative zero stays as it is.
                if (aval < 0.0)
                {
                    AData[i * ARowStride + j * AColStride] = 0.0;
                }
            }
        }
    }
}
