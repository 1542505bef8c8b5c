/*
 * Low-level helpers for a scan-data reader that work on native object memory through raw pointers
 * and fixed byte offsets, storing pointers as 32-bit ints. Thin wrappers adapt float math, Win32,
 * CRT and COM calls. Other helpers copy, move, attach and detach BSTRs, VARIANTs, handles,
 * registry keys, locales and strings, or destroy objects in the deleting-destructor style. One
 * group reads the function-info block, which holds records 416 bytes apart, and turns bit fields
 * of each record's flag word into polarity, ionization, scan type, MS order and mass ranges. The
 * file-stream helpers share fields of one stream object (the FILE pointer at offset 84, the
 * converter at 68 and a one-character slot at 72), so they must keep those fields consistent.
 */
using System;
using System.Runtime.InteropServices;
using ATL;
using std;
using BrimerelFisher.Foundation.FConvert;

internal partial class Module1
{
    /// <summary>
    /// Each float helper widens its argument to double, calls System.Math and narrows the result
    /// back to float.
    /// </summary>
    internal static float fabsf(float _X)
    {
        return (float)(Math.Abs((double)(_X)));
    }

    internal static float ceilf(float _X)
    {
        return (float)(Math.Ceiling((double)(_X)));
    }

    internal static float floorf(float _X)
    {
        return (float)(Math.Floor((double)(_X)));
    }

    /// <summary>
    /// Unlike the C functions of the same names, ceil, fabs and floor take and return float here,
    /// so results lose double precision.
    /// </summary>
    internal static float ceil(float _X)
    {
        return (float)(Math.Ceiling((double)(_X)));
    }

    internal static float fabs(float _X)
    {
        return (float)(Math.Abs((double)(_X)));
    }

    internal static float floor(float _X)
    {
        return (float)(Math.Floor((double)(_X)));
    }

    internal static unsafe int DeleteFile(char* lpFileName)
    {
        return DeleteFileW(lpFileName);
    }

    /// <summary>
    /// Throws for every value passed, so callers test for failure before calling. The one code that
    /// CopyBstr also passes after a failed allocation goes to AfxThrowMemoryException. Any other
    /// code goes to AfxThrowOleException.
    /// </summary>
    internal static void ThrowIfFailed(int hr)
    {
        if (hr == -2147024882)
        {
            AfxThrowMemoryException();
        }

        AfxThrowOleException(hr);
    }

    /// <summary>
    /// Deletes the critical section that the CComCriticalSection begins with and returns 0. The
    /// object must not be locked again after this.
    /// </summary>
    internal static unsafe int ReleaseCriticalSection(CComCriticalSection* a)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)a);
        return 0;
    }

    /// <summary>
    /// Duplicates the BSTR held in the first field of src by its byte length, so embedded nulls and
    /// odd byte counts are kept. A null source gives a null copy with no allocation. If allocation
    /// fails for a non-null source, the destination is left null before ThrowIfFailed throws.
    /// </summary>
    internal static unsafe CComBSTR* CopyBstr(CComBSTR* a, CComBSTR* src)
    {
        char* result;
        uint length = (uint)(*(int*)src);
        if (length == 0U)
        {
            result = null;
        }
        else
        {
            result = SysAllocStringByteLen(*(sbyte**)src, SysStringByteLen(*(char**)src));
        }
        *(char**)a = result;
        if (*(int*)src != 0 && result == null)
        {
            ThrowIfFailed(-2147024882);
        }
        return a;
    }

    /// <summary>
    /// Returns a new duplicate, or null when the held BSTR is null. The caller owns the duplicate
    /// and frees it with SysFreeString. The held string is not changed.
    /// </summary>
    internal static unsafe char* GetBstrChars(CComBSTR* a)
    {
        uint length = (uint)(*(int*)a);
        if (length == 0U)
        {
            return null;
        }
        return SysAllocStringByteLen(*(sbyte**)a, SysStringByteLen(*(char**)a));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool BstrIsEmpty(CComBSTR* a)
    {
        return *(int*)a == 0;
    }

    /// <summary>
    /// The destination's type tag is zeroed first because VariantCopy clears its destination before
    /// copying, and zeroing makes uninitialised memory read as empty. On failure the destination is
    /// left with type tag 10 and the HRESULT at byte offset 8, and then ThrowIfFailed throws.
    /// </summary>
    internal static unsafe CComVariant* CopyVariant(CComVariant* a, CComVariant* varSrc)
    {
        *(short*)a = 0;
        int hr = VariantCopy((tagVARIANT*)a, (tagVARIANT*)varSrc);
        if (hr < 0)
        {
            *(short*)a = 10;
            *(int*)((byte*)a + 8) = hr;
            ThrowIfFailed(hr);
        }
        return a;
    }

    /// <summary>
    /// Returns the VariantCopy HRESULT instead of throwing. The destination must already hold a
    /// valid variant, because VariantCopy clears it first.
    /// </summary>
    internal static unsafe int CopyVariantFrom(CComVariant* a, tagVARIANT* pSrc)
    {
        return VariantCopy((tagVARIANT*)a, pSrc);
    }

    /// <summary>
    /// Handles failure the same way as CopyVariant but does not reset the destination first, so a
    /// must already be an initialised variant.
    /// </summary>
    internal static unsafe void AssignVariant(CComVariant* a, tagVARIANT* pSrc)
    {
        int hr = VariantCopy((tagVARIANT*)a, pSrc);
        if (hr < 0)
        {
            *(short*)a = 10;
            *(int*)((byte*)a + 8) = hr;
            ThrowIfFailed(hr);
        }
    }

    internal static unsafe CTime* SetTime(CTime* a, long time)
    {
        *(long*)a = time;
        return a;
    }

    internal static unsafe CFileTimeSpan* CopyTimeSpan(CFileTimeSpan* a, CFileTimeSpan* span)
    {
        *(long*)a = *(long*)span;
        return a;
    }

    internal static int _AfxInitManaged()
    {
        return 0;
    }

    /// <summary>
    /// Copies no state from arSrc. It only calls CreateValueHandle on byte offset 20 of the
    /// destination.
    /// </summary>
    internal static unsafe CArchive* CopyArchiveState(CArchive* a, CArchive* arSrc)
    {
        CreateValueHandle((CppValueHandle*)((byte*)a + 20));
        return a;
    }

    internal static unsafe CDumpContext* CopyDumpContext(CDumpContext* a, CDumpContext* dcSrc)
    {
        return a;
    }

    /// <summary>
    /// Transfers the handle: the source is zeroed so only the destination refers to it. Any handle
    /// already in the destination is overwritten, not closed.
    /// </summary>
    internal static unsafe CHandle* MoveHandle(CHandle* a, CHandle* h)
    {
        void* tmp = *(void**)h;
        *(int*)h = 0;
        *(int*)a = (int)(tmp);
        return a;
    }

    internal static unsafe void AttachHandle(CHandle* a, void* h)
    {
        *(int*)a = (int)(h);
    }

    /// <summary>
    /// After this returns, the object no longer refers to the handle, and the caller becomes
    /// responsible for it.
    /// </summary>
    internal static unsafe void* DetachHandle(CHandle* a)
    {
        void* result = *(void**)a;
        *(int*)a = 0;
        return result;
    }

    internal static unsafe CAtlReleaseManagedClassFactories* GetFactoryReleaser(CAtlReleaseManagedClassFactories* a)
    {
        return a;
    }

    internal static unsafe void RegisterExitCleanupA()
    {
        _atexit_m(&ExitCleanupA);
    }

    /// <summary>
    /// CRegKey is treated as three 32-bit fields: the key handle at offset 0 and two more at 4 and
    /// 8. All three are zeroed in the source, and the second and third are cleared in the
    /// destination, so the key ends up referenced only by a. A key already in a is overwritten
    /// without being closed.
    /// </summary>
    internal static unsafe CRegKey* MoveRegKey(CRegKey* a, CRegKey* key)
    {
        HKEY__* hKey = *(HKEY__**)key;
        *(int*)key = 0;
        *(int*)((byte*)key + 4) = 0;
        *(int*)((byte*)key + 8) = 0;
        *(int*)a = (int)(hKey);
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
        return a;
    }

    /// <summary>
    /// Zeroes all three fields, as the source side of MoveRegKey does. The returned key is no
    /// longer referenced by a, and the caller must close it.
    /// </summary>
    internal static unsafe HKEY__* DetachRegKey(CRegKey* a)
    {
        HKEY__* result = *(HKEY__**)a;
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
        return result;
    }

    /// <summary>
    /// Overwrites any key already held without closing it, and clears the two fields that follow
    /// the handle.
    /// </summary>
    internal static unsafe void AttachRegKey(CRegKey* a, HKEY__* hKey)
    {
        *(int*)a = (int)(hKey);
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
    }

    internal static unsafe CWinApp* AfxGetApp()
    {
        // Reads the application pointer stored at byte offset 4 of the module state returned by
        // AfxGetModuleState.
        return *(CWinApp**)((byte*)AfxGetModuleState() + 4);
    }

    internal static unsafe HICON__* LoadCursorResource(CWinApp* a, char* lpszCursorName)
    {
        // The app object is not used. LoadCursorW gets a null module handle, so only
        // system-defined cursors can be found this way, not cursors from this module's resources.
        return LoadCursorW(null, lpszCursorName);
    }

    internal static unsafe _Exception_ptr* CopyExceptionPtr(_Exception_ptr* a, _Exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy(a, _Rhs);
        return a;
    }

    internal static unsafe void AttachIteratorToContainer(_Iterator_base12* a, _Container_base12* _Parent)
    {
        // Copies the container's first field into the iterator's first field. A null parent leaves
        // the iterator unchanged instead of clearing it.
        if (_Parent != null)
        {
            *(int*)a = *(int*)_Parent;
        }
    }

    internal static unsafe StdFormatState* CopyFormatState(StdFormatState* a, StdFormatState* b)
    {
        return a;
    }

    internal static unsafe void DestroyRuntimeError(runtime_error* a)
    {
        // DestroyRuntimeError, DestroySystemError and DestroyIosFailure each pass their object to
        // the base std::exception destruction.
        DestroyStdException((exception*)a);
    }

    internal static unsafe locale* CopyLocale(locale* a, locale* _Right)
    {
        // Both locales end up sharing one implementation. Its reference count is raised so that
        // destroying either locale leaves the other valid.
        int tmp0 = *(int*)_Right;
        *(int*)a = tmp0;
        IncrementLocaleReference(tmp0);
        return a;
    }

    internal static unsafe void DestroySystemError(system_error* a)
    {
        DestroyStdException((exception*)a);
    }

    internal static unsafe void DestroyIosFailure(ios_base.failure* a)
    {
        DestroyStdException((exception*)a);
    }

    internal static unsafe void* DeleteRawfile(CRawfile* a, uint b)
    {
        // Deleting-destructor convention: the object is always destroyed, its memory is freed only
        // when bit 0 of b is set, and the original pointer is returned either way. With the bit
        // set, the returned pointer refers to freed memory.
        RawfileDestroy(a);
        if ((b & 1U) != 0U)
        {
            delete(a);
        }
        return a;
    }

    internal static unsafe void* DeleteCandiDataFile(CANDIDataFile* a, uint b)
    {
        // Same destroy-then-conditionally-free rule as DeleteRawfile, using AndiFileDestroy.
        AndiFileDestroy(a);
        if ((b & 1U) != 0U)
        {
            delete(a);
        }
        return a;
    }

    internal static unsafe IAtlStringMgr* GetStringManager()
    {
        return AfxGetStringManager();
    }

    internal static unsafe NativeRecord* CopyAllocatorRef(NativeRecord* a, NativeRecord* b)
    {
        return a;
    }

    internal static unsafe NativeToken* CopyStateBase(NativeToken* a, NativeToken* b)
    {
        return a;
    }

    internal static unsafe char* wcsstr(char* _Str, char* _SubStr)
    {
        return FindWideSubstring(_Str, _SubStr);
    }

    internal static unsafe int SetCurrentDirectory(char* lpPathName)
    {
        return SetCurrentDirectoryW(lpPathName);
    }

    internal static unsafe CTime* SetTimeToNow(CTime* a)
    {
        *(long*)a = _time64(null);
        return a;
    }

    internal static unsafe void DeleteMemory(void* p)
    {
        delete(p);
    }

    internal static unsafe void* AllocateMemory(uint nSize)
    {
        return @new(nSize);
    }

    internal static unsafe void RegisterExitCleanupB()
    {
        _atexit_m(&ExitCleanupB);
    }

    internal static unsafe sbyte* MoveMemory(sbyte* _First1, sbyte* _First2, uint _Count)
    {
        // memmove allows the two ranges to overlap. Unlike memcpy, overlapping copies are handled
        // correctly.
        return (sbyte*)memmove(_First1, _First2, _Count);
    }

    internal static unsafe void CopyByte(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ValuesEqual(int* _Left, int* _Right)
    {
        return *_Left == *_Right;
    }

    internal static int ReturnNegativeOne()
    {
        return -1;
    }

    internal static unsafe void NoOpIteratorInit(_Iterator_base0* a, void* b)
    {
    }

    internal static unsafe void ReleaseFacet(locale.facet* a)
    {
        FacetRelease(a);
    }

    internal static unsafe int ReadMassLabScanIndex(FCMassLabScanIndexData* a, FCMassLabScanIndexData.MassLabFuncIndexData* lpIndexData, CVirtualMS* pVirtualMS, uint nNumDataPeaks, int lScanNum)
    {
        return ReadScanIndexData(a, lpIndexData, pVirtualMS, nNumDataPeaks, lScanNum);
    }

    /// <summary>
    /// Storage units needed for lNumPeaks peaks, by data type. Type 1 counts two peaks per unit,
    /// and types 4 to 7 count four per unit, rounding up. For example, type 1 with 5 peaks gives
    /// (5+1)/2 = 3, and type 5 with 5 peaks gives (5+3)/4 = 2. Types 0, 2, 3, 8 and 9 need one unit
    /// per peak. Any other type yields 0.
    /// </summary>
    internal static unsafe int GetPeakStorageCount(FCMassLabScanIndexData* a, int iDataType, int lNumPeaks)
    {
        switch (iDataType)
        {
            case 0:
                return lNumPeaks;
            case 1:
                return (lNumPeaks + 1) / 2;
            case 2:
            case 3:
                return lNumPeaks;
            case 4:
            case 6:
                return (lNumPeaks + 3) / 4;
            case 5:
                return (lNumPeaks + 3) / 4;
            case 7:
                return (lNumPeaks + 3) / 4;
            case 8:
                return lNumPeaks;
            case 9:
                return lNumPeaks;
            default:
                return 0;
        }
    }

    internal static unsafe int GetFuncInfoCount(FCMassLabFuncInfo* a)
    {
        // The block begins with this 32-bit function count. Records follow from byte 4 at a stride
        // of 416. The 16-bit word at the start of each record holds the bit fields read by the
        // GetFunction methods below.
        return *(int*)a;
    }

    internal static unsafe int GetFunctionPolarityAndIonization(FCMassLabFuncInfo* a, int nFunction, SFPolarity* pPolarity, SFIonizationMode* pIonMode)
    {
        // Bits 5 to 9 of record nFunction's flag word. Even codes give polarity 1 and odd codes
        // give 0. Pairs share an ionization value: 0-1 give 0, 2-3 give 1, 4-5 give 2, 6-7 give 6,
        // 8-9 give 3 and 10-11 give 4. For example, word 0x0060 gives (0x60 >> 5) & 31 = 3, so
        // polarity 0 and ionization 1. Codes 12 to 31 write nothing, but 1 is still returned.
        // nFunction must be below the block's count.
        switch ((*(ushort*)((byte*)a + nFunction * 416 + 4) >> 5 & 31))
        {
            case 0:
                *(int*)pPolarity = 1;
                *(int*)pIonMode = 0;
                break;
            case 1:
                *(int*)pPolarity = 0;
                *(int*)pIonMode = 0;
                break;
            case 2:
                *(int*)pPolarity = 1;
                *(int*)pIonMode = 1;
                break;
            case 3:
                *(int*)pPolarity = 0;
                *(int*)pIonMode = 1;
                break;
            case 4:
                *(int*)pPolarity = 1;
                *(int*)pIonMode = 2;
                break;
            case 5:
                *(int*)pPolarity = 0;
                *(int*)pIonMode = 2;
                break;
            case 6:
                *(int*)pPolarity = 1;
                *(int*)pIonMode = 6;
                break;
            case 7:
                *(int*)pPolarity = 0;
                *(int*)pIonMode = 6;
                break;
            case 8:
                *(int*)pPolarity = 1;
                *(int*)pIonMode = 3;
                break;
            case 9:
                *(int*)pPolarity = 0;
                *(int*)pIonMode = 3;
                break;
            case 10:
                *(int*)pPolarity = 1;
                *(int*)pIonMode = 4;
                break;
            case 11:
                *(int*)pPolarity = 0;
                *(int*)pIonMode = 4;
                break;
        }
        return 1;
    }

    internal static unsafe int GetFunctionScanType(FCMassLabFuncInfo* a, int nFunction, SFScanData* pScanData)
    {
        // Bits 10 to 13 of the flag word. Codes 0, 1, 2 and 9 query IsCentroidScan and then
        // IsProfileScan with 4, 5, 6 and 7 respectively, giving 0 for centroid, 1 for profile and
        // 2 otherwise. For example, word 0x2400 gives field 9 and queries 7. Codes 3 to 8 give 2
        // without a query. Codes 10 to 15 leave pScanData unwritten.
        switch ((*(ushort*)((byte*)a + nFunction * 416 + 4) >> 10 & 15))
        {
            case 0:
                if (IsCentroidScan(4) != 0)
                {
                    *(int*)pScanData = 0;
                }
                else
                {
                    *(int*)pScanData = (IsProfileScan(4) == 0) ? 2 : 1;
                }
                break;
            case 1:
                if (IsCentroidScan(5) != 0)
                {
                    *(int*)pScanData = 0;
                }
                else
                {
                    *(int*)pScanData = (IsProfileScan(5) == 0) ? 2 : 1;
                }
                break;
            case 2:
                if (IsCentroidScan(6) != 0)
                {
                    *(int*)pScanData = 0;
                }
                else
                {
                    *(int*)pScanData = (IsProfileScan(6) == 0) ? 2 : 1;
                }
                break;
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
                *(int*)pScanData = 2;
                break;
            case 9:
                if (IsCentroidScan(7) != 0)
                {
                    *(int*)pScanData = 0;
                }
                else
                {
                    *(int*)pScanData = (IsProfileScan(7) == 0) ? 2 : 1;
                }
                break;
        }
        return 1;
    }

    internal static unsafe int GetFunctionMsOrderAndReactions(FCMassLabFuncInfo* a, int nFunction, SFMSOrder* pMSOrder, SFScanType* pScanType, int* piNumReactions)
    {
        // Low five bits of the flag word. For example, code 6 gives MS order 2, scan type 0 and
        // one reaction. Codes 5, 7 and 8 give orders -1, -2 and -3 with one reaction. Codes 2, 3,
        // 4, 9 and 10 write none of the outputs. Codes 12 to 31 fall to the default of order 0,
        // scan type 5 and no reactions.
        switch ((*(ushort*)((byte*)a + nFunction * 416 + 4) & 31))
        {
            case 0:
                *(int*)pMSOrder = 1;
                *(int*)pScanType = 0;
                *piNumReactions = 0;
                break;
            case 1:
                *(int*)pMSOrder = 1;
                *(int*)pScanType = 2;
                *piNumReactions = 0;
                break;
            case 2:
            case 3:
            case 4:
                break;
            case 5:
                *(int*)pMSOrder = -1;
                *(int*)pScanType = 0;
                *piNumReactions = 1;
                break;
            case 6:
                *(int*)pMSOrder = 2;
                *(int*)pScanType = 0;
                *piNumReactions = 1;
                break;
            case 7:
                *(int*)pMSOrder = -2;
                *(int*)pScanType = 0;
                *piNumReactions = 1;
                break;
            case 8:
                *(int*)pMSOrder = -3;
                *(int*)pScanType = 0;
                *piNumReactions = 1;
                break;
            case 9:
            case 10:
                break;
            case 11:
                *(int*)pMSOrder = 2;
                *(int*)pScanType = 0;
                *piNumReactions = 1;
                break;
            default:
                *(int*)pMSOrder = 0;
                *(int*)pScanType = 5;
                *piNumReactions = 0;
                break;
        }
        return 1;
    }

    internal static unsafe int FillFunctionScanEvent(FCMassLabFuncInfo* a, int nFunction, CScanEvent* ScanEvent)
    {
        // b is the block start plus 416 times nFunction, so b + 4 is the record's flag word and
        // the other offsets below are relative to b. The unsigned byte at b + 27 is the range
        // count. It is set on the scan event first, so a zero count sets the count and fills no
        // ranges.
        byte* b = (byte*)a + nFunction * 416;
        int num = *(b + 27);
        ScanEventSetIntC(ScanEvent, num);
        switch ((*(ushort*)(b + 4) & 31))
        {
            // Code 1 builds each range as centre plus or minus half its own width. Centres are
            // floats from b + 164 and widths from b + 292, entry k in each. For example, centre
            // 500 with width 2 gives 499 to 501.
            case 1:
            {
                int k = 0;
                if (k < num)
                {
                    byte* expr = b + 164;
                    do
                    {
                        SetMassRangeLow(ScanEventGetMassRange(ScanEvent, k), *(float*)expr - *(float*)(expr + 128) * 0.5);
                        SetMassRangeHigh(ScanEventGetMassRange(ScanEvent, k), *(float*)(expr + 128) * 0.5 + *(float*)expr);
                        k++;
                        expr += 4;
                    } while (k < num);
                }
                break;
            }
            // Code 9 uses the per-range centres from b + 164 with one shared width, the float at b
            // + 28.
            case 9:
            {
                int i = 0;
                if (num > 0)
                {
                    byte* expr = b + 164;
                    do
                    {
                        SetMassRangeLow(ScanEventGetMassRange(ScanEvent, i), *(float*)expr - *(float*)(b + 28) * 0.5);
                        SetMassRangeHigh(ScanEventGetMassRange(ScanEvent, i), *(float*)(b + 28) * 0.5 + *(float*)expr);
                        i++;
                        expr += 4;
                    } while (i < num);
                }
                break;
            }
            // Any other code reads the low bound directly from b + 164 + 4j (expr - 128) and the
            // high bound from b + 292 + 4j.
            default:
            {
                int j = 0;
                if (num > 0)
                {
                    byte* expr = b + 292;
                    do
                    {
                        SetMassRangeLow(ScanEventGetMassRange(ScanEvent, j), *(float*)(expr - 128));
                        SetMassRangeHigh(ScanEventGetMassRange(ScanEvent, j), *(float*)expr);
                        j++;
                        expr += 4;
                    } while (j < num);
                }
                break;
            }
        }
        return 1;
    }

    /// <summary>
    /// Walks every record and returns on the first one whose scan-type field (bits 10 to 13) is 3
    /// to 8. Subtracting 3 maps these to cases 0 to 5, so code 5 returns -1002. Codes 0 to 2 become
    /// negative and codes 9 to 15 become 6 to 12, which match no case. These rejected codes are the
    /// ones GetFunctionScanType reports as 2 without a query. A count of zero or less returns 1.
    /// </summary>
    internal static unsafe int ValidateFunctionRanges(FCMassLabFuncInfo* a)
    {
        int i = 0;
        int num = *(int*)a;
        if (num > 0)
        {
            byte* expr = (byte*)a + 4;
            do
            {
                switch (((*(ushort*)expr >> 10 & 15) - 3))
                {
                    case 0:
                        return -1000;
                    case 1:
                        return -1001;
                    case 2:
                        return -1002;
                    case 3:
                        return -1003;
                    case 4:
                        return -1004;
                    case 5:
                        return -1005;
                }
                i++;
                expr += 416;
            } while (i < num);
        }
        return 1;
    }

    internal static unsafe void* DeleteScanEvents(CMSScanEvents* a, uint b)
    {
        ScanEventsDestroy(a);
        if ((b & 1U) != 0U)
        {
            delete(a);
        }
        return a;
    }

    internal static unsafe int GetAnalogDataCount(FCMassLabAnalogDataInfo* a)
    {
        return *(int*)a;
    }

    internal static unsafe char* SkipWhitespace(FCMassLabData* a, char* pChar)
    {
        // Advances while the CRT isspace accepts the current character, and returns the first
        // character it rejects. A terminating null stops the scan. The FCMassLabData argument is
        // not used.
        if (isspace((int)(*(ushort*)pChar)) != 0)
        {
            do
            {
                pChar++;
            }
            while (isspace((int)(*(ushort*)pChar)) != 0);
        }
        return pChar;
    }

    internal static unsafe void InitExpInfo(FCMassLabData* a)
    {
        // The result goes to byte offset 3480, and the constructor reads the wide string at offset
        // 4028. Unlike InitFuncInfoBlock, the field is not cleared first, so if construction
        // throws it keeps its previous value.
        FCMassLabExpInfo* ptr = (FCMassLabExpInfo*)@new(448U);
        FCMassLabExpInfo* lpExpInfo;
        bool constructed = false;
        // A null from allocation stores null. The raw memory is freed only when ConstructMassLabExpInfo throws.
        try
        {
            if (ptr == null)
            {
                lpExpInfo = null;
                constructed = true;
            }
            else
            {
                lpExpInfo = ConstructMassLabExpInfo(ptr, (char*)((byte*)a + 4028));
                constructed = true;
            }
        }
        finally
        {
            if (!constructed)
            {
                delete(ptr);
            }
        }
        *(FCMassLabExpInfo**)((byte*)a + 3480) = lpExpInfo;
    }

    /// <summary>
    /// The block pointer is zeroed before allocating. If ConstructMassLabFuncInfo throws, the field then reads null
    /// instead of an old block, and the finally frees the raw memory.
    /// </summary>
    internal static unsafe void InitFuncInfoBlock(FCMassLabData* a)
    {
        *(int*)((byte*)a + 3484) = 0;
        // 13316 bytes is 4 + 32 × 416: room for the count and 32 records at the stride the
        // function-info accessors use. The constructor reads the wide string at byte offset 4548.
        FCMassLabFuncInfo* ptr = (FCMassLabFuncInfo*)@new(13316U);
        FCMassLabFuncInfo* lpFuncInfo;
        bool constructed = false;
        try
        {
            if (ptr == null)
            {
                lpFuncInfo = null;
                constructed = true;
            }
            else
            {
                lpFuncInfo = ConstructMassLabFuncInfo(ptr, (char*)((byte*)a + 4548));
                constructed = true;
            }
        }
        finally
        {
            if (!constructed)
            {
                delete(ptr);
            }
        }
        *(FCMassLabFuncInfo**)((byte*)a + 3484) = lpFuncInfo;
    }

    internal static unsafe int FreeDataBuffers(FCMassLabData* a)
    {
        // Passes the values at byte offsets 3492, 3496 and 3504, and returns 1 whatever
        // FreeMassLabDataBuffers does.
        FreeMassLabDataBuffers(*(int*)((byte*)a + 3492), *(int*)((byte*)a + 3496), *(int*)((byte*)a + 3504));
        return 1;
    }

    internal static unsafe int ParseDataRecords(FCMassLabData* a)
    {
        return ParseMassLabDataRecords(a);
    }

    /// <summary>
    /// Returns 0 when no function-info block is stored at offset 3484. Otherwise it returns the
    /// ValidateFunctionRanges result: 1, or a code from -1000 to -1005. Callers must tell 0 apart
    /// from the negative codes.
    /// </summary>
    internal static unsafe int ValidateFuncInfoCount(FCMassLabData* a)
    {
        FCMassLabFuncInfo* funcInfo = *(FCMassLabFuncInfo**)((byte*)a + 3484);
        if (funcInfo == null)
        {
            return 0;
        }
        return ValidateFunctionRanges(funcInfo);
    }

    internal static unsafe void* DeleteScanIndexData(FCMassLabScanIndexData* a, uint b)
    {
        DestroyMassLabScanIndexData(a);
        if ((b & 1U) != 0U)
        {
            delete(a);
        }
        return a;
    }

    internal static unsafe int FileExists(OConvert* a, CppValueHandle* FileOfInterest)
    {
        // Probes by opening the file for read access with no sharing and the open-existing
        // disposition, then closes the handle at once. INVALID_HANDLE_VALUE gives 0. This also
        // covers a file that exists but cannot be opened, for example one that is denied or
        // already open without sharing.
        void* h = CreateFileW(StringSourceGetBuffer((AtlWideStringSource*)FileOfInterest), 2147483648U, 0U, null, 3U, 128U, null);
        if (h == (void*)(-1))
        {
            return 0;
        }
        CloseHandle(h);
        return 1;
    }

    internal static unsafe OConvevw* GetConvertWrapper(OConvevw* a)
    {
        return a;
    }

    internal static unsafe int IsOapScanHeaderValid(_oap_scan_header* pOapScanHeader)
    {
        sbyte expr = *(sbyte*)((byte*)pOapScanHeader + 92);
        // Returns 0 only when all four tests hold: bit 64 of byte 92 is set, bit 64 of byte 95 is
        // clear, bit 16 of byte 92 is clear, and byte 40 is not 1. For example, byte 92 = 0x40,
        // byte 95 = 0 and byte 40 = 0 give 0. Changing byte 40 to 1 gives 1.
        if ((expr & 64) != 0 && (*(sbyte*)((byte*)pOapScanHeader + 95) & 64) == 0 && (expr & 16) == 0 && *(sbyte*)((byte*)pOapScanHeader + 40) != 1)
        {
            return 0;
        }
        return 1;
    }

    internal static unsafe void ClearString(StdString* a)
    {
        // Layout: a 16-byte inline buffer at offset 0, the size at 16 and the capacity at 20. A
        // capacity of 16 or more means the first field holds a heap pointer. The heap buffer is
        // freed, and the string returns to the inline state with capacity 15, size 0 and a null
        // first byte.
        if (16U <= (uint)(*(int*)((byte*)a + 20)))
        {
            delete(*(void**)a);
        }
        *(int*)((byte*)a + 20) = 15;
        *(int*)((byte*)a + 16) = 0;
        *(sbyte*)a = 0;
    }

    internal static unsafe uint GetStringSize(StdString* a)
    {
        return (uint)(*(int*)((byte*)a + 16));
    }

    internal static unsafe void LockFileStream(StdFileStream* a)
    {
        // The FILE pointer at offset 84 is null when no file is attached, and then nothing is
        // locked. LockFileStream and UnlockFileStream must be called in pairs.
        _iobuf* file = *(_iobuf**)((byte*)a + 84);
        if (file != null)
        {
            _lock_file(file);
        }
    }

    internal static unsafe void UnlockFileStream(StdFileStream* a)
    {
        _iobuf* file = *(_iobuf**)((byte*)a + 84);
        if (file != null)
        {
            _unlock_file(file);
        }
    }

    internal static unsafe int PutBackChar(StdFileStream* a, int _Meta)
    {
        // First tries to step back within the buffer: the previous character at
        // StreamBufferPointerB - 1 must equal _Meta, or _Meta must be -1. That path returns 0 for
        // -1, so success is not mistaken for end of file. Otherwise, when a file is open and _Meta
        // is a real character, ungetc is tried, but only when no converter is set at offset 68.
        // Failing that, the character is written to the one-byte slot at 72 and made readable by
        // SyncStreamBuffer. The slot is used only if the buffer is not already reading from it.
        // Any other case returns -1.
        if (StreamBufferPointerB((StdStreamBuffer*)a) != null && StreamBufferPointerA((StdStreamBuffer*)a) < StreamBufferPointerB((StdStreamBuffer*)a))
        {
            if (-1 == _Meta || (byte)(*(StreamBufferPointerB((StdStreamBuffer*)a) - 1)) == _Meta)
            {
                StreamBufferPointerF((StdStreamBuffer*)a);
                return (_Meta == -1) ? 0 : _Meta;
            }
        }
        _iobuf* file = *(_iobuf**)((byte*)a + 84);
        if (file != null && -1 != _Meta)
        {
            if (*(int*)((byte*)a + 68) == 0 && ungetc((byte)_Meta, file) != -1)
            {
                return _Meta;
            }
            sbyte* ptr = (sbyte*)a + 72;
            if (StreamBufferPointerB((StdStreamBuffer*)a) != ptr)
            {
                *ptr = (sbyte)_Meta;
                SyncStreamBuffer(a);
                return _Meta;
            }
        }
        return -1;
    }

    internal static unsafe StdStreamBuffer* SetStreamBuffer(StdFileStream* a, sbyte* _Buffer, long _Count)
    {
        _iobuf* file = *(_iobuf**)((byte*)a + 84);
        if (file != null)
        {
            // A null buffer with a count of 0 selects mode 4, and any other pair selects mode 0.
            int mode = (_Buffer == null && _Count == 0L) ? 4 : 0;
            if (setvbuf(file, _Buffer, mode, (uint)_Count) == 0)
            {
                // After setvbuf succeeds, the file is attached again so the stream buffer pointers
                // follow the FILE's new buffer. This also sets the flag at offset 80 as for
                // _Openfl. The method returns null when no file is attached or setvbuf fails.
                AttachStream(a, *(_iobuf**)((byte*)a + 84), StdFileStream._Initfl._Openfl);
                return (StdStreamBuffer*)a;
            }
        }
        return null;
    }

    internal static unsafe void ImbueStream(StdFileStream* a, locale* _Loc)
    {
        // A facet that never converts is stored as null at offset 68. That null lets PutBackChar
        // use ungetc directly. Only a converting facet is kept, and then the buffer pointers are
        // reinitialised.
        StdCodecvtFacet* ptr = GetCodecvtFacet(_Loc);
        if (CodecvtAlwaysNoconv((codecvt_base*)ptr))
        {
            *(int*)((byte*)a + 68) = 0;
            return;
        }
        *(StdCodecvtFacet**)((byte*)a + 68) = ptr;
        StreamBufferInit((StdStreamBuffer*)a);
    }

    internal static unsafe StdString* InitStringDefault(StdString* a)
    {
        *(int*)((byte*)a + 20) = 15;
        *(int*)((byte*)a + 16) = 0;
        *(sbyte*)a = 0;
        return a;
    }

    internal static unsafe StdString* InitStringFill(StdString* a, uint _Count, sbyte _Ch)
    {
        *(int*)((byte*)a + 20) = 15;
        *(int*)((byte*)a + 16) = 0;
        *(sbyte*)a = 0;
        AssignStringFill(a, _Count, _Ch);
        return a;
    }

    internal static unsafe StdCStringRef* GetStringData(StdString* a, StdCStringRef* b)
    {
        sbyte* result;
        if (16U <= (uint)(*(int*)((byte*)a + 20)))
        {
            result = *(sbyte**)a;
        }
        else
        {
            result = (sbyte*)a;
        }
        *(sbyte**)b = result;
        return b;
    }

    internal static unsafe StdAllocatorHolder* ConstructAllocator(StdAllocatorHolder* a, NativeRecord* _Al)
    {
        return a;
    }

    internal static unsafe void DestroyAllocator(StdAllocatorHolder* a)
    {
    }

    internal static unsafe NativeRecord* GetAllocatorRef(NativeRecord* a)
    {
        return a;
    }

    /// <summary>
    /// Whether or not anything was open, all stream state is reset afterwards: the flags at 80 and
    /// 73, the buffer pointers, the FILE pointer, the state at 76 (set to ats) and the converter. A
    /// stream with no file returns null.
    /// </summary>
    internal static unsafe StdFileStream* CloseStream(StdFileStream* a)
    {
        StdFileStream* result = a;
        if (*(int*)((byte*)a + 84) == 0)
        {
            result = null;
        }
        else
        {
            // EndStreamWrite and fclose both run even when the first one fails, so an open file is always
            // closed. Either failure returns null.
            if (!EndStreamWrite(a))
            {
                result = null;
            }
            if (fclose(*(_iobuf**)((byte*)a + 84)) != 0)
            {
                result = null;
            }
        }
        *(sbyte*)((byte*)a + 80) = 0;
        *(sbyte*)((byte*)a + 73) = 0;
        StreamBufferInit((StdStreamBuffer*)a);
        *(int*)((byte*)a + 84) = 0;
        *(int*)((byte*)a + 76) = ats;
        *(int*)((byte*)a + 68) = 0;
        return result;
    }

    internal static unsafe void AttachStream(StdFileStream* a, _iobuf* _File, StdFileStream._Initfl _Which)
    {
        int num;
        // The flag at offset 80 becomes 1 only for _Openfl and 0 for any other _Which value.
        if (_Which == StdFileStream._Initfl._Openfl)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        *(sbyte*)((byte*)a + 80) = (sbyte)num;
        *(sbyte*)((byte*)a + 73) = 0;
        StreamBufferInit((StdStreamBuffer*)a);
        // For a non-null file, the stream buffer is aimed at the FILE's own fields at offsets 8, 0
        // and 4, and that same triple is passed twice. A null file keeps the pointers from the
        // plain StreamBufferInit call above.
        if (_File != null)
        {
            sbyte** tmp30_27 = (sbyte**)((byte*)_File + 8);
            _iobuf* expr5A = (_iobuf*)((byte*)_File + 4);
            StreamBufferInit((StdStreamBuffer*)a, tmp30_27, (sbyte**)_File, (int*)expr5A, tmp30_27, (sbyte**)_File, (int*)expr5A);
        }
        *(_iobuf**)((byte*)a + 84) = _File;
        *(int*)((byte*)a + 76) = ats;
        *(int*)((byte*)a + 68) = 0;
    }

    internal static unsafe void SetStreamCodecvt(StdFileStream* a, StdCodecvtFacet* _Newpcvt)
    {
        // Follows the same rule as ImbueStream, but takes the facet directly instead of looking it
        // up from a locale.
        if (CodecvtAlwaysNoconv((codecvt_base*)_Newpcvt))
        {
            *(int*)((byte*)a + 68) = 0;
            return;
        }
        *(StdCodecvtFacet**)((byte*)a + 68) = _Newpcvt;
        StreamBufferInit((StdStreamBuffer*)a);
    }

    internal static unsafe void ResetStreamBuffer(StdFileStream* a)
    {
        // Undoes SyncStreamBuffer: if reading is currently from the slot at offset 72, the get
        // area is restored from the range saved at offsets 60 and 64.
        if (StreamBufferPointerA((StdStreamBuffer*)a) == (sbyte*)a + 72)
        {
            sbyte* num = *(sbyte**)((byte*)a + 64);
            StreamBufferSetGet((StdStreamBuffer*)a, *(sbyte**)((byte*)a + 60), *(sbyte**)((byte*)a + 60), num);
        }
    }

    internal static unsafe void SyncStreamBuffer(StdFileStream* a)
    {
        sbyte* ptr = (sbyte*)a + 72;
        // The current range is saved to offsets 60 and 64 only if the buffer is not already in the
        // slot, so a second call does not overwrite the saved range with the slot. The get area
        // then becomes the single byte from offset 72 to 73.
        if (StreamBufferPointerA((StdStreamBuffer*)a) != ptr)
        {
            *(sbyte**)((byte*)a + 60) = StreamBufferPointerA((StdStreamBuffer*)a);
            *(sbyte**)((byte*)a + 64) = StreamBufferPointerD((StdStreamBuffer*)a);
        }
        StreamBufferSetGet((StdStreamBuffer*)a, ptr, ptr, (sbyte*)a + 73);
    }

    internal static unsafe sbyte* GetIvPointer(StdCStringRef* a)
    {
        return *(sbyte**)a;
    }

    internal static unsafe void DeallocateBuffer(NativeRecord* a, sbyte* _Ptr, uint _Page)
    {
        // The page count is ignored, and the buffer is released with delete.
        delete(_Ptr);
    }

    internal static unsafe sbyte* GetJcPointer(StdCStringView* a)
    {
        return *(sbyte**)a;
    }

    internal static unsafe StdCStringRef* InitIvFromPointer(StdCStringRef* a, sbyte* _Parg, _Container_base0* _Pstring)
    {
        *(sbyte**)a = _Parg;
        return a;
    }

    internal static unsafe uint GetStringMaxSize(StdString* a)
    {
        // The string limit is one less than the allocator limit returned by GetAllocatorMaxSize.
        return 4294967294u;
    }

    internal static unsafe StdCStringView* InitJcFromPointer(StdCStringView* a, sbyte* _Parg, _Container_base0* _Pstring)
    {
        *(sbyte**)a = _Parg;
        return a;
    }

    internal static unsafe uint GetAllocatorMaxSize(NativeRecord* a)
    {
        return 4294967295u;
    }

    internal static unsafe int CopyWideString(c.WideCharBuffer* _Dest, char* _Source)
    {
        // The destination is taken to hold 1024 wide characters. wcscpy_s and wcscat_s return a
        // CRT error code for a source that does not fit, rather than truncating it.
        return wcscpy_s((char*)_Dest, 1024u, _Source);
    }

    internal static unsafe int AppendWideString(c.WideCharBuffer* _Dest, char* _Source)
    {
        return wcscat_s((char*)_Dest, 1024u, _Source);
    }

    internal static uint GetThreeConstant()
    {
        return 3u;
    }

    internal unsafe static long GetTimeValue(CTime* a)
    {
        return *(long*)a;
    }

    internal static unsafe void RegisterExitCleanupC()
    {
        // Like RegisterExitCleanupA and RegisterExitCleanupB, registers its cleanup routine
        // through _atexit_m to run at exit.
        _atexit_m(&ExitCleanupC);
    }
}
