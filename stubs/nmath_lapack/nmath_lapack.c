/*
 * Stand-in for the non-standard entry points of nmath_lapack_ce.dll, the numerics kernel's
 * native BLAS/LAPACK for WinCE (DotNetBlas.cs and MatrixSupport.cs of CenterSpace.NMath.Kernel
 * P/Invoke it).
 * Built as libnmath_lapack_ce.so, which Mono finds for "nmath_lapack_ce.dll" beside the
 * assembly. It is linked against the system liblapack/libblas, so the standard Fortran entry
 * points (daxpy_, dgetrf_, dgelsy_ ...) are looked up through it and handed to them unchanged.
 * Only the entries whose names or calling conventions differ are written here: the void_*
 * functions return their value through the first argument, and the complex dot products take
 * the result slot first (CenterSpace.NMath.Core.dll.config maps cdotc_ ... zdotu_ to the
 * void_ names below, so liblapack keeps the system ones).
 */
#include <complex.h>
#include <stddef.h>

typedef float complex fcomplex;
typedef double complex dcomplex;

extern double ddot_(const int *n, const double *x, const int *incx, const double *y, const int *incy);
extern double dsdot_(const int *n, const float *x, const int *incx, const float *y, const int *incy);
extern double dasum_(const int *n, const double *x, const int *incx);
extern float sasum_(const int *n, const float *x, const int *incx);
extern double dzasum_(const int *n, const dcomplex *x, const int *incx);
extern float scasum_(const int *n, const fcomplex *x, const int *incx);
extern double dnrm2_(const int *n, const double *x, const int *incx);
extern double dznrm2_(const int *n, const dcomplex *x, const int *incx);
extern double dlange_(const char *norm, const int *m, const int *n, const double *a, const int *lda,
                      double *work, size_t norm_len);
extern fcomplex cdotc_(const int *n, const fcomplex *x, const int *incx, const fcomplex *y, const int *incy);
extern fcomplex cdotu_(const int *n, const fcomplex *x, const int *incx, const fcomplex *y, const int *incy);
extern dcomplex zdotc_(const int *n, const dcomplex *x, const int *incx, const dcomplex *y, const int *incy);
extern dcomplex zdotu_(const int *n, const dcomplex *x, const int *incx, const dcomplex *y, const int *incy);

void void_ddot_(double *result, const int *n, const double *x, const int *incx, const double *y, const int *incy)
{
    *result = ddot_(n, x, incx, y, incy);
}

/* float vectors, accumulated and returned in double (MatrixSupport.nmath_dot narrows it) */
void void_sdot_(double *result, const int *n, const float *x, const int *incx, const float *y, const int *incy)
{
    *result = dsdot_(n, x, incx, y, incy);
}

void void_dasum_(double *result, const int *n, const double *x, const int *incx)
{
    *result = dasum_(n, x, incx);
}

void void_sasum_(double *result, const int *n, const float *x, const int *incx)
{
    *result = sasum_(n, x, incx);
}

void void_dzasum_(double *result, const int *n, const dcomplex *x, const int *incx)
{
    *result = dzasum_(n, x, incx);
}

void void_scasum_(double *result, const int *n, const fcomplex *x, const int *incx)
{
    *result = scasum_(n, x, incx);
}

void void_dnrm2_(double *result, const int *n, const double *x, const int *incx)
{
    *result = dnrm2_(n, x, incx);
}

void void_dznrm2_(double *result, const int *n, const dcomplex *x, const int *incx)
{
    *result = dznrm2_(n, x, incx);
}

void void_dlange_(double *result, const char *norm, const int *m, const int *n, const double *a,
                  const int *lda, double *work)
{
    *result = dlange_(norm, m, n, a, lda, work, 1);
}

void void_cdotc_(fcomplex *result, const int *n, const fcomplex *x, const int *incx, const fcomplex *y, const int *incy)
{
    *result = cdotc_(n, x, incx, y, incy);
}

void void_cdotu_(fcomplex *result, const int *n, const fcomplex *x, const int *incx, const fcomplex *y, const int *incy)
{
    *result = cdotu_(n, x, incx, y, incy);
}

void void_zdotc_(dcomplex *result, const int *n, const dcomplex *x, const int *incx, const dcomplex *y, const int *incy)
{
    *result = zdotc_(n, x, incx, y, incy);
}

void void_zdotu_(dcomplex *result, const int *n, const dcomplex *x, const int *incx, const dcomplex *y, const int *incy)
{
    *result = zdotu_(n, x, incx, y, incy);
}
