using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ElveRo.PG5.Build
{
    //
    // Summary:
    //     Provides access to static fields, methods, and constants of the Sasm32.dll. The
    //     directory containing this dll must be in the system PATH environment setting.
    public static class Sasm52
    {
        /// Uses the default calling convention.
        ///Return Type: int
        ///pszSymName: char*
        ///bAcceptGroups: bool
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdIsSymbolValid(string pszSymName, bool bAcceptGroups);


        ///Return Type: int
        ///pszSymName: char*
        ///bAcceptGroups: bool
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdIsInternalSymbolValid(string pszSymName, bool bAcceptGroups);


        ///Return Type: void
        ///f: float
        ///pszValue: char*, 16 chars at least
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern void PcdIEEEFloatToA(float f, [Out] StringBuilder pszValue);


        ///Return Type: bool
        ///pszFileName: char*
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern bool PcdIsEncryptedFile(string pszFileName);


        ///Return Type: bool
        ///pszSymbol: char*
        ///type: TYPE->Anonymous_eee23bf3_908b_4b45_aa1b_2258f4be2b49
        ///value: int
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern bool PcdGetAbsSym([Out] StringBuilder pszSymbol, TYPE type, int value);


        ///Return Type: uint
        ///pszInSymbol: char *
        ///pszBlockLine: char *
        ///pszOutSymbol: char *
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern uint PcdGetLocalSymbolName(
            string pszInSymbol,
            string pszBlockLine,
            [Out] StringBuilder pszOutSymbol);


        #region SYMBOLSEARCHDLG



        ///Return Type: int
        ///hParentWnd: HWND->HWND__*
        ///pszCpuPath: char*
        ///typeFlags: unsigned int
        ///msgHelpMessage: unsigned int
        ///pszSymbol: char*
        ///pszType: char*
        ///pszValue: char*
        ///pszComment: char*
        [DllImport("SymDlg.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern bool PcdBrowseForSymbolDlg(
            System.IntPtr hParentWnd,
            string pszCpuPath,
            uint dwTypeFlags,
            uint msgHelpMessage,
            [In, Out] StringBuilder pszSymbol,
            [Out] StringBuilder pszType,
            [Out] StringBuilder pszValue,
            [Out] StringBuilder pszComment);

        #endregion


        #region PcdDataList
        /* Uses the default calling convention.
         *
         * Return Type: HPCDDATALIST
         * pcdFilename: char*
         * pErrorNo: int* */

        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern HPCDDATALIST PcdDataListOpen(string pcdFilename, out int pErrorNo);

        /* Uses the default calling convention.
         *
         * Return Type: void
         * hList: HPCDDATALIST  */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern void PcdDataListClose(HPCDDATALIST hList);


        /* Uses the default calling convention.
         * Return Type: int
         * hList: HPCDDATALIST
         * pFilter: PCDDATAFILTER*
         * sortBy: PCDSORTBY */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdDataListBuild(HPCDDATALIST hList, [In] ref PCDDATAFILTER pFilter, PCDSORTBY sortBy);

        /* Uses the default calling convention.
         * 
         * Return Type: int
         * hList: HPCDDATALIST
         * sortBy: PCDSORTBY */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdDataListSort(HPCDDATALIST hList, PCDSORTBY sortBy);

        /* Uses the default calling convention.
         * Return Type: int
         * hList: HPCDDATALIST
         * pSym: PCDSYM2*
         * index: int  */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdDataListGet(HPCDDATALIST hList, [In, Out] ref PCDSYM2 pSym, int index);

        /* Uses the default calling convention.
         * Return Type: int
         * hList: HPCDDATALIST
         * pSym: PCDSYM2*
         * searchBy: PCDSEARCHBY
         * startIndex: int
         * searchBackwards: bool  */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdDataListFind(
            HPCDDATALIST hList,
            [In, Out] ref PCDSYM2 pSym,
            PCDSEARCHBY searchBy,
            int startIndex,
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool searchBackwards);

        /* Uses the default calling convention.
         * 
         * Return Type: void
         * hList: HPCDDATALIST
         * pszTmp: char*
         * errorNo: int */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern void PcdDataListGetErrorMsg(HPCDDATALIST hList, [Out] StringBuilder errorMsg, int errorNo);

        /* Uses the default calling convention.
         * Return Type: void
         * hList: HPCDDATALIST
         * sym: PCDSYM2
         * type: char[PCDBUFLEN]
         * value: char[PCDBUFLEN]
         * scope: char[PCDBUFLEN]
         * properties: char[PCDBUFLEN]
         * moduleName: char[_MAX_PATH + 1] */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern void PcdSym2ToStr(
            HPCDDATALIST hList,
            ref PCDSYM2 pSym,
            [Out] StringBuilder type,
            [Out] StringBuilder value,
            [Out] StringBuilder scope,
            [Out] StringBuilder properties,
            [Out] StringBuilder moduleName);


        /* Uses the default calling convention:   */
        /* Return Type: int */
        /* hList: HPCDDATALIST */
        /* moduleNumber: int */
        /* pszModuleName: char[_MAX_PATH + 1] */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdDataListGetModuleNameEx(HPCDDATALIST hList, int moduleNumber, [Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder pszModuleName);
        #endregion


        #region XREFDLG
        /* Uses the default calling convention.
         *
         * Return Type: bool
         * hWndParent: HWND->HWND__*
         * pcdFilename: char*
         * pSym: PCDSYM2*
         * pszModuleName: char* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdCreateXrefDlg(System.IntPtr hWndParent, string pcdFilename, [In] ref PCDSYM2 pSym, string pszModuleName);

        /* Uses the default calling convention.
         * Return Type: void  */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern void PcdDestroyXrefDlg();
        #endregion


        #region PCDFILE
        /* Uses the default calling convention.
         * Return Type: HPCDFILE
         * pszPcdFilename: char*
         * pErrNo: int* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern HPCDFILE PcdFileOpen(string pszPcdFilename, out int pErrNo);

        /* Uses the default calling convention.
         * Return Type: void
         * hPcdFIle: HPCDFILE */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern void PcdFileClose(HPCDFILE hPcdFile);

        /* Uses the default calling convention.
         * Return Type: unsigned int
         * hPcdFile: HPCDFILE
         * offset: int */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern uint PcdFileGetIndex(HPCDFILE hPcdFile, int offset);

        /* Uses the default calling convention.
         * Return Type: int
         * hPcdFile: HPCDFILE
         * pPcdHeader: PCDHEADER* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdFileGetHeader(HPCDFILE hPcdFile, ref PCDHEADER pPcdHeader);

        /* Uses the default calling convention.
         * Return Type: int
         * hPcdFile: HPCDFILE
         * BlockType: int
         * BlockNumber: int
         * pBlockSize: int* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdFileGetBlockSize(HPCDFILE hPcdFile, int BlockType, int BlockNumber, out int pBlockSize);

        /* Uses the default calling convention.
         * Return Type: int
         * hPcdFile: HPCDFILE
         * BlockType: int
         * BlockNumber: int
         * Offset: int
         * BytesToRead: int
         * pDest: byte* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdFileReadBlock(HPCDFILE hPcdFile, int BlockType, int BlockNumber, int Offset, int BytesToRead, [Out] byte[] pDest);

        /* Uses the default calling convention.
         * Return Type: int
         * hPcdFile: void*
         * Segment: short
         * pBlockType: int*
         * pBlockNumber: int*
         * pBlockSize: int*
         * bFirst: bool  */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdFileGetNextBlock(HPCDFILE hPcdFile, int Segment, out int pBlockType, out int pBlockNumber, out int pBlockSize, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool bFirst);

        /* Uses the default calling convention.
         * Return Type: int
         * hPcdFile: void*
         * Segment: short
         * pBlockType: int* 
         * pBlockNumber: int* 
         * pBlockSize: int* 
         * pBlockOffset: int* 
         * bFirst: bool */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdFileGetNextBlockEx(
            HPCDFILE hPcdFile,
            int Segment,
            out int pBlockType,
            out int pBlockNumber,
            out int pBlockSize,
            out int pBlockOffset,
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool bFirst);


        /* Uses the default calling convention.
         * Return Type: int
         * hPcdFile: HPCDFILE
         * BlockType: int
         * BlockNumber: int
         * pSym: PCDSYM*
         * bNoSymbolInfo: bool
         * bFirst: bool */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdFileGetNextCalledBlock(HPCDFILE hPcdFile, int BlockType, int BlockNumber, [In, Out] ref PCDSYM pSym, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool bNoSymbolInfo, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool bFirst);

        /* Uses the default calling convention.
         * Return Type: int
         * hPcdFile: HPCDFILE
         * BlockType: int
         * BlockNumber: int
         * pAddress: int*
         * pSize: int* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdFileGetBlockInfo(HPCDFILE hPcdFile, int BlockType, int BlockNumber, out int pAddress, out int pSize);

        /* Uses the default calling convention.
         * Return Type: int
         * hPcdFile: HPCDFILE
         * BlockType: int
         * BlockNumber: int
         * pAddress: int*
         * pSize: int* 
         * pOffset: int* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdFileGetBlockInfoEx(HPCDFILE hPcdFile, int BlockType, int BlockNumber, out int pAddress, out int pSize, out int pOffset);


        /* Uses the default calling convention.
         * Return Type: HPCDSYMUSEDTABLE
         * pszCpuPath: char*
         * pszModulePath: char* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern HPCDSYMUSEDTABLE PcdSymUsedTableCreate(string pszCpuPath, string pszModulePath);

        /* Uses the default calling convention.
         * Return Type: void
         * hTable: HPCDSYMUSEDTABLE */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern void PcdSymUsedTableDestroy(HPCDSYMUSEDTABLE hTable);

        /* Uses the default calling convention.
         * Return Type: int
         * hTable: HPCDSYMUSEDTABLE
         * pszSymbolName: char*
         * bOneSymbol: bool */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdIsSymUsed(HPCDSYMUSEDTABLE hTable, string pszSymbolName, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool bOneSymbol);

        /* Uses the default calling convention.
         * Return Type: bool
         * pszMnemonic: char*
         * nOperand: int */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern bool PcdIsOperandWritten(string pszMnemonic, int nOperand);

        /* Uses the default calling convention.
         * Return Type: int
         * pszPcdFilename: char*
         * pszInfoPath: char*  */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdBlockInfoBuildCreate(string pcdFilename, string infoPath);

        /* Uses the default calling convention.
         * Return Type: void
         * pszInfoPath: char*
         * segmentFlags: int */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern void PcdBlockInfoDelete(string infoPath, int segmentFlags);

        /* Uses the default calling convention.
         * Return Type: int
         * pszInfoPath: char*
         * pPcdHeader: PCDHEADER*
         * pExtHeader: PCDEXT*
         * segmentFlag: int 
         * uid: unsigned __int64*/
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdBlockInfoPcdCreate(string infoPath, ref PCDHEADER pPcdHeader, ref PCDEXT pExtHeader, int segmentFlags, ulong uid);

        /* Uses the default calling convention.
         * Return Type: int
         * errorNo: int
         * errMsg: char[256] */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdBlockInfoGetLastError([Out] StringBuilder errMsg, int errNo);

        /* Uses the default calling convention.
         * Return Type: bool
         * pHeader: PCDHEADER*
         * pUid: unsigned __int64* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern bool PcdCreateProjectUID(ref PCDHEADER pHeader, out ulong pUid);

        /* Uses the default calling convention.
         * Return Type: bool
         * pszInfoPath: char*
         * pUid: unsigned __int64* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern bool PcdGetProjectUid(string infoPath, out ulong pUid);

        /* Uses the default calling convention.
         * Return Type: int
         * hWndParent: HWND->HWND__*
         * pszInfoPath: char* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdDisplayMemFreeFiles(System.IntPtr hWndParent, string infoPath);

        /* Uses the default calling convention.
         * Return Type: int
         * hWndParent: HWND->HWND__*
         * pcdFilename: char*
         * infoPath: char* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdDisplayChangedBlocks(System.IntPtr hWndParent, string pcdFilename, string infoPath);

        /* Uses the default calling convention.
         * Return Type: HPCDCHANGEDBLOCKLIST
         * pcdFilename: char*
         * infoPath: char*
         * pnChangedBlocks: int*
         * pErrNo: int* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern HPCDCHANGEDBLOCKLIST PcdChangedBlocksListOpen(
            string pcdFilename,
            string infoPath,
            out int pnChangedBlocks,
            out int pErrNo);

        /* Uses the default calling convention.
         * Return Type: void
         * hList: HPCDCHANGEDBLOCKLIST */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern void PcdChangedBlocksListClose(HPCDCHANGEDBLOCKLIST hList);

        /* Uses the default calling convention.
         * Return Type: unsigned __int64
         * hList: HPCDCHANGEDBLOCKLIST */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern ulong PcdChangedBlocksListGetUid(HPCDCHANGEDBLOCKLIST hList);

        /* Uses the default calling convention.
         * Return Type: bool
         * hList: HPCDCHANGEDBLOCKLIST
         * recNo: int
         * pChangedBlockRec: PCDCHANGEDBLOCKREC* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)]
        public static extern bool PcdChangedBlocksListGetRecEx(HPCDCHANGEDBLOCKLIST hList, int recNo, ref PCDCHANGEDBLOCKREC pChangedBlockRec);

        /* Uses the default calling convention.
         * Return Type: bool
         * pszInfoPath: char* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern bool PcdBlockInfoBuildExists(string infoPath);

        /* Uses the default calling convention.
         * Return Type: int
         * pszFileName: char*
         * pUid: ULONGLONG*
         * pDbNumber: int* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdFileGetUid(string pszFileName, out ulong pUid, out int pDbNumber);

        /* Uses the default calling convention.
         * Return Type: int
         * pszFileName: char* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdFileGetBuildKeyDBNumber(string pszFileName);


        /* Uses the default calling convention.
         * Return Type: HPCDBLOCKDOWNLOADLIST
         * pcdFilename: char*
         * infoPath: char*
         * nBlocks: int*
         * running: bool */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern HPCDBLOCKDOWNLOADLIST PcdChangedBlocksDownloadListOpen(
            string pcdFilename,
            string infoPath,
            out int nBlocks,
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool bRunning);

        /* Uses the default calling convention.
         * Return Type: int
         * pr: HPCDBLOCKDOWNLOADLIST
         * save: bool */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdChangedBlocksDownloadListClose(HPCDBLOCKDOWNLOADLIST hDnldList, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool bSave);

        /* Uses the default calling convention.
         * Return Type: bool
         * hDnldList: HPCDBLOCKDOWNLOADLIST
         * recNo: int
         * pBlockDownloadListRec: PCDBLOCKDOWNLOADLISTREC* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern bool PcdChangedBlocksDownloadListGetRecEx(
            HPCDBLOCKDOWNLOADLIST hDnldList,
            int recNo,
            [In, Out] ref PCDBLOCKDOWNLOADLISTREC pBlockDownloadListRec);

        /* Uses the default calling convention.
         * Return Type: bool
         * hDnldList: HPCDBLOCKDOWNLOADLIST
         * pCodeUsed: unsigned int*
         * pTextUsed: unsigned int*
         * pDataUsed: unsigned int* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern bool PcdChangedBlocksDownloadListGetUsed(
            HPCDBLOCKDOWNLOADLIST hDnldList,
            out uint pCodeUsed,
            out uint pTextUsed,
            out uint pDataUsed);

        /* Uses the default calling convention.
         * Return Type: HPCDBLOCKINFO
         * pszCpuPath: char*
         * pErrNo: int* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern HPCDBLOCKINFO PcdBlockInfoOpen(string pszCpuPath, out int pErrNo);

        /* Uses the default calling convention.
         * Return Type: void
         * hInfo: HPCDBLOCKINFO */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern void PcdBlockInfoClose(HPCDBLOCKINFO hInfo);

        /* Uses the default calling convention.
         * Return Type: bool
         * hInfo: HPCDBLOCKINFO
         * blockType: int
         * blockNumber: int
         * pBlockInfoRec: PCDBLOCKINFOREC* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern bool PcdBlockInfoGetEx(
            HPCDBLOCKINFO hInfo,
            int blockType,
            int blockNumber,
            [In, Out] ref PCDBLOCKINFOREC pBlockInfoRec);

        /* Uses the default calling convention.
         * Return Type: unsigned int
         * hInfo: HPCDBLOCKINFO
         * dwFileAdds: unsigned int */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern uint PcdBlockInfoGetPcdAddsA(HPCDBLOCKINFO hInfo, uint dwFileAdds);

        /* Uses the default calling convention.
         * Return Type: unsigned int
         * hInfo: HPCDBLOCKINFO
         * blockType: int
         * blockNumber: int */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern uint PcdBlockInfoGetPcdAddsB(HPCDBLOCKINFO hInfo, int blockType, int blockNumber);

        /* Uses the default calling convention.
         * Return Type: unsigned int
         * hInfo: HPCDBLOCKINFO
         * dwPcdAdds: unsigned int */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern uint PcdBlockInfoGetFileAddsA(HPCDBLOCKINFO hInfo, uint dwPcdAdds);

        /* Uses the default calling convention.
         * Return Type: unsigned int
         * hInfo: HPCDBLOCKINFO
         * type: int
         * number: int*/
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern uint PcdBlockInfoGetFileAddsB(HPCDBLOCKINFO hInfo, int BlockType, int BlockNumber);
        #endregion


        #region DOWNLOADUPLOAD
        /* Uses the default calling convention.
         * Return Type: bool
         * pszCpuPath: char*
         * pszModuleName: char*
         * bState: bool */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern bool PcdSetFuplaDnldInRun(string pszCpuPath, string pszModuleName, bool bState);

        /* Uses the default calling convention.
         * Return Type: bool
         * pszCpuPath: char*
         * pszModuleName: char*  */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern bool PcdGetFuplaDnldInRun(string pszCpuPath, string pszModuleName);

        /* Uses the default calling convention.
         * Return Type: bool
         * pszPcdFilePath: char*
         * nFiles: size_t*  */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern bool PcdFileHasDownloadableFiles(string pszPcdFilePath, out uint nFiles);


        /* Uses the default calling convention.
         * Return Type: sasm_t
         * pszPcdFilePath: char*
         * numRec: size_t
         * pRecs: PCDDNLDFILEREC* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdFileReadDownloadableFilesListEx(
            string pszPcdFilePath,
            uint numRecs,
            [Out, In] PCDDNLDFILEREC[] pRecs);

        /* Uses the default calling convention.
         * Return Type: void
         * pszPcdFilePath: char*
         * flags: unsigned int  */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern void PcdDownloadableFilesInfoDelete(string pszPcdFilePath, uint flags);


        /* Uses the default calling convention.
         * Return Type: int
         * pszPcdFilePath: char*
         * pszErrMsg: char*
         */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdDownloadableFilesBuildInfoCreate(string pszPcdFilePath, [Out] StringBuilder pszErrMsg);

        /* Uses the default calling convention.
         * Return Type: int
         * pszPcdFilePath: char*  */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdDownloadableFilesPcdInfoCreate(string pszPcdFilePath);

        /* Uses the default calling convention.
         * Return Type: bool
         * pszPcdFilePath: char*
         * nFiles: size_t*  */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern bool PcdHasChangedDownloadableFiles(string pszPcdFilePath, out uint nFiles);

        /* Uses the default calling convention.
         * Return Type: bool
         * pszPcdFilePath: char*
         * numRecs: size_t
         * pRecs: PCDDNLDFILEREC*  */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern bool PcdGetChangedDownloadableFilesEx(
            string pszPcdFilePath,
            uint numRecs,
            [Out, In] PCDDNLDFILEREC[] pRecs);

        /* Uses the default calling convention.
         * Return Type: int
         * pszUplFilePath: char*
         * numRecs: size_t
         * pRecs: PCDDNLDFILEREC* */
        [DllImport("Sasm32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int PcdFileWriteDownloadableFilesListEx(
            string pszUplFilePath,
            uint numRecs,
            [In] PCDDNLDFILEREC[] pRecs);
        #endregion
        #region PCDDEFS.H

        /* Max length of the symbol name string in the PCD database,
         * including trailing zero */
        public const int PCD_MAXSYMBOLLEN = 80;

        /* Max length of the symbol comment string in the PCD database,
         * including trailing zero */
        public const int PCD_MAXCOMMENTLEN = 80;

        /*
         * Description : Return codes of PcdIsSymbolValid and PcdIsInternalSymbolValid
         */
        public enum SYMVALID : int
        {
            Symb_OK = 0,                    /* Valid symbol name */
            Symb_NotChar = 1,               /* Empty, or a character that a symbol can't hold there */
            Symb_TooLong = 2,               /* Longer than PCD_MAXSYMBOLLEN */
            Symb_foundCompilerKeyword = 3,  /* Reserved word of the assembler */
            Symb_foundHardwareReg = 4,      /* Media address such as R 12 written as R12 */
            Symb_foundOpCode = 5            /* Instruction mnemonic */
        }

        /*
         * Description : SASM return codes
         */
        public enum SASM : int
        {
            /// <summary>
            /// Zero is the only success value. Every other code is a failure or status to report.
            /// </summary>
            OK=             0,              /* OK */
            HADERRORS=      1,              /* Assembler/linker got errors */
            CANCELLED=      2,              /* Cancelled */
            BADPARAMETER=   3,              /* Bad parameter */
            INPROGRESS=     4,              /* Operation in progress */
            BADFILENAME=    5,              /* Bad file name */
            CHDIRFAILED=    6,              /* Chdir to main source dir failed */
            FILEOPENERROR=  7,              /* File open error */
            FILEREADERROR=  8,              /* File read error */
            FILEWRITEERROR= 9,              /* File write error */
            FILECREATEERROR=10,             /* File create error */
            ALLOCFAILED=    11,             /* Memory allocation failed */
            TOOMANYINCPATHS=12,             /* Include path has too many subdirs */
            TOOMANYINCFILES=13,             /* Too many include files opened */
            NOPCDFILENAME = 14,             /* No PCD filename specified */
            NOSOURCEFILENAME=15,            /* No source filename specified */
            INTERNALERROR=  16,             /* PCD internal error */
            FATALASMERROR=  17,             /* Assembler fatal error */
            FATALLINKERROR= 18,             /* Linker fatal error */
            BADFILE=        19,             /* Bad file */
            NOTFOUND=       20,             /* Not found */
            /// <summary>
            /// WRONGFILE and LASTERROR share the value 21, so converting 21 back to a name may
            /// yield either one.
            /// </summary>
            WRONGFILE=      21,             /* Not parseble file type */
            /// <summary>
            /// LASTERROR is a bound for range checks and is never returned as a distinct condition.
            /// A new code must be added before it, with LASTERROR raised to match.
            /// </summary>
            LASTERROR=      21              /* Max. value of return codes (must be last) */
        }

        /*
         * Description : Error codes for PcdDataList...() functions
         */
        public enum PCDDATALIST : int
        {
            /* No error */
            OK			=	0,
            /*  PCD file could not be opened  */
            CANTOPEN	=	-1,
            /*  PCD file was bad  */
            BADFILE		=	-2,
            /*  File read error  */
            RDERROR		=	-3,
            /*  No symbols in PCD file  */
            NOSYMBOLS	=	-4,
            /*  Symbol not found in datalist  */
            NOTFOUND	=	-5,
            /*  Bad symbol table checksum  */
            BADSTHCS	=	-6,
            /*  Bad module list checksum  */
            BADMLRCS	=	-7,
            /*  Bad absolute symbol list checksum  */
            BADAASCS	=	-8,
            /*  Bad symbol table entry checksum  */
            BADSYMCS	=	-9,
            /*  Out of memory  */
            OUTOFMEM	=	-10,
            /*  Bad function parameter  */
            BADPARAM	=	-11,
            /*  Bad PCD version  */
            BADPCDVERS	=	-12,
            /*  Bad extended section checksum  */
            BADEXTCS	=	-13,
            /*  Last error of the series  */
            LASTERROR	=	-13
        }

        /// <summary>
        /// The base type is uint because GROUP uses the top bit (0x80000000), which an int enum
        /// could not hold as a positive value.
        /// </summary>
        [Flags]
        public enum PCDTYPEFLAG : uint
        {
            /* Known media files: */
            R =				0x00000001,		/* PCP ram file */
            T =				0x00000002,		/* PCP text file */
            C =				0x00000004,		/* PCP code file */
            F =				0x00000008,		/* PCP fast-update file */
            I =				0x00000010,		/* PCD information export file */
            O =				0x00000020,		/* Module order export file */
            X =				0x00000040,		/* Module execution order export file */
            DB =				0x00000080,		/* PCD debug file */
            DBX =				0x00000100,		/* PCD debug and execution order export file */
            IB =				0x00000200,		/* PCD build information export file */
            S =				0x00000400,		/* PCP serial file */
            /// <summary>
            /// This mask covers the low 12 bits, so testing (flags &amp; MEDIA) != 0 detects any
            /// media file type.
            /// </summary>
            MEDIA =			0x00000FFF,

            /* Known smart memory object types: */
            COB =				0x00010000,		/* Conformal output block */
            XOB =				0x00020000,		/* PCP executable output block */
            PB =				0x00040000,		/* PCP data block */
            FB =				0x00080000,		/* PCP function block */
            SB =				0x00100000,		/* PCP sequence block */
            ST =				0x00200000,		/* PCP sequence table */
            TR =				0x00400000,		/* PCP trigger table */
            /// <summary>
            /// This mask covers bits 16 to 23. The seven block types shown use 16 to 22, leaving
            /// bit 23 free inside the mask.
            /// </summary>
            BLOCKS =			0x00FF0000,

            /* Special flags: */
            FBPARAM =			0x08000000,		/* Function block parameters */
            K	 =				0x10000000,		/* PCD 32-bit constant */
            TIME =				0x20000000,		/* PCD date/time constant */
            MACRO =			0x40000000,		/* Macro constant/equate symbol */
            GROUP =			0x80000000,		/* Symbol group (at assembler this is not yet used) */

            /* Allowed PCD symbol types: */
            SYMBOL =			0x01000000,		/* 24-bit symbol address */
            ADDRESS =			0x02000000		/* 24-bit literal address */
        }

        /*
         * Symbol scope flags(for scopeFlags parameter of PcdDataListBuild():
         */
        [Flags]
        public enum PCDSCOPEFLAG : uint
        {
            /// <summary>
            /// Bits 0x4 and 0x8 are unassigned, so LOCAL begins at 0x10.
            /// </summary>
            FBOX =			0x00000001,		/* FBOX local symbol */
            MACRO =			0x00000002,		/* Local macro symbol */
            LOCAL =			0x00000010,		/* Module local symbol */
            PUBLIC =			0x00000020,		/* Publicly acessible symbol */
            SYSTEM =			0x00000040,		/* System(absolute) symbol */
            ABS  =			0x00000080,		/* Absolute value symbol (Fla.xx absolute symbol) */
            COMM =			0x00000100,		/* Common symbol(defined in .inc file) */
            SYMCOMM =			0x00000200		/* Symbol common (symbol linker created symbol) */
        }

        /*
         * Description : Symbol search mode for search() function
         */
        public enum PCDSEARCHBY : int
        {
            /// <summary>
            /// Selects which fields of the PCDSYM2 passed to PcdDataListFind serve as the search
            /// key.
            /// </summary>
            SYMBOL =			0,	        /* Search by symbol name */
            PCD_SEARCHBY_NAME =	SYMBOL,
            TYPEVALUE =			1		/* Search by type,value */
        }

        /*
         * Description : Symbol sorting sequence for sort() function
         */
        public enum PCDSORTBY : int
        {
            /// <summary>
            /// These values are passed both to PcdDataListBuild and to a later PcdDataListSort.
            /// </summary>
            TYPE =			0,		/* Sort by symbol type */
            VALUE =			1,		/* Sort by symbol value */
            SYMBOL =			2,		/* Sort by symbol name */
            MODULE =			3,		    /* Sort by module name */
            PCD_SORTBY_NONE =	-1,		    /* Keep the order of the program file */
        }

        /*
         * Symbol flags for flags variable
         */
        [Flags]
        public enum PCDSYMFLG : int
        {
            PUBLIC =			0x00000001,
            IST =			0x00000002,
            FLOAT =			0x00000004,
            SPARE =			0x00000008,
            ISARRAY =		0x00000010,
            VOLXMEM =		0x00000020,
            AUTOALLOC =		0x00000040,
            TAGGROUPS =		0x00000080              /* obsolete in R3.xx */
        }

        /*
         * Pagemap value conversion constants:
         */
        public enum TYPE : int
        {
            PCD_NOTYPE =		0,		/* unspecified symbol type */

            PCD_LABTYPE =		1,		/* label descriptor storage address */
            PCD_IOTYPE =		2,		/* I/O address ( inputs and outputs region */
            PCD_FTYPE =		3,		/* flag descriptor storage addres */
            PCD_TCTYPE =		4,		/* timer/counter descriptor storage address */
            PCD_RTYPE =		5,		/* memory address */
            PCD_KTYPE =		6,		/* 32-Bit constant address */
            PCD_FBTYPE =		7,		/* FBOX entry address */
            PCD_PBTYPE =		8,		/* data block address */
            PCD_COBTYPE =		9,		/* Conformal Output Block address */
            PCD_XOBTYPE =		10,		/* PCP executable output block address */
            PCD_SBTYPE =		11,		/* Sequence Block address */
            PCD_STTYPE =		12,		/* Sequence Table address */
            PCD_TRTYPE =		13,		/* Trigger Table address */
            PCD_TEXTTYPE =		14,		/* LIBRARY only? Layout unknown to the builder */
            PCD_SEMATYPE =		15,		/* FBOX semaphore address */
            PCD_FBPARAMTYPE =	16,		/* FBOX parameterblock types */
            PCD_DBTYPE =         17,             /* Debugtable address of a previously built PCD file */
            PCD_TTYPE =          18,             /* VB_T type variable address (real number) */
            PCD_CTYPE =          19,             /* C_TYPE variable address (two 16-bit Timers/Counters or two 16-bit values) */
            PCD_ITYPE =          20,             /* LIBRARY variable address (two 16-bit 16-bit values dec or hex only) */
            PCD_OTYPE =          21,             /* LIBRARY variable address (two 16-bit 16-bit values dec or hex only) */

            /// <summary>
            /// Marks a group entry and is not a storage type, so there is no address to convert for
            /// it.
            /// </summary>
            PCD_GROUPTYPE =		22,		/* Symbol group (an invalid output types indicator) */

            PCD_DBXTYPE =        23,             /* Debugtable address of a previously built PCD file */
            PCD_IBTYPE =         24,             /* Address of the module Information Block (online download(inspect) tables) */
            PCD_TIMETYPE =       25,             /* Date/time bit array */
            PCD_MACROTYPE =      26,             /* Macro symbol */

            /// <summary>
            /// This duplicates PCD_MACROTYPE (26), so it is an upper bound for validating a byte
            /// Type and not a separate type.
            /// </summary>
            PCD_LASTTYPE =		26		/* The maximum number of types (for test purposes) */
        }

        public enum UNITS : int
        {
            /// <summary>
            /// Zero is the default, so an unset units field reads as decimal.
            /// </summary>
            PCD_DECUNITS =		0,		/* default value (read by load) */
            PCD_BINUNITS =		1,
            PCD_ASCUNITS =		2,
            PCD_FFPUNITS =		3,
            PCD_HEXUNITS =		4,
            PCD_SECUNITS =       5,
            PCD_MSUNITS  =       6,

            /// <summary>
            /// Units occupy only the low 3 bits, so a units byte is decoded as (Units &amp; 7). The
            /// seven values 0..6 all fit within the mask.
            /// </summary>
            PCD_UNITSMASK =		7
        }
        #region MARSHALLING
        /// <summary>
        /// Pack = 1 leaves no padding between fields, so the managed layout matches the native
        /// header byte for byte: 8 + 6*4 + 2 + 1 + 1 + 4 = 40 bytes. Reordering or retyping a field
        /// shifts every later offset the library writes to.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public struct PCDHEADER
        {
            /// <summary>
            /// Kept as raw bytes rather than a string, because the name may fill all 8 bytes with
            /// no terminator, or be all zeros. Decode it as ANSI up to the first zero byte, or all
            /// 8 if there is none.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] ProgName;			/* Program file name from the Makefile or 0 */
            public uint CodeStart;			/* Code base address */
            public uint CodeUsed;			/* Code used */
            public uint CodeFree;			/* Free code bytes */
            public uint TextStart;			/* Text base address */
            public uint TextUsed;			/* Text used */
            public uint TextFree;			/* Free text bytes */
            /// <summary>
            /// 0xffff is the sentinel for no hardware init module, so it cannot be a valid module
            /// number here.
            /// </summary>
            public ushort HInit;			/* Hardware init module number or 0xffff */
            public byte Modified;			/* Program modification flag */
            /// <summary>
            /// Read this before relying on the PCDEXT data passed alongside the header to
            /// PcdBlockInfoPcdCreate.
            /// </summary>
            public byte Feature;			/* PCD library version requires the PcdExt section info */
            public uint Checksum;			/* Project checksum word for generator */
        }

        /// <summary>
        /// Passed by reference to PcdDataListBuild. The packed size is 81 + 260 + 4*4 = 357 bytes,
        /// so both string lengths must stay as they are.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public struct PCDDATAFILTER
        {
            /// <summary>
            /// ByValTStr copies at most SizeConst - 1 characters plus a terminating zero. With 81
            /// bytes, up to 80 characters survive and longer names are cut off silently.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PCD_MAXSYMBOLLEN + 1)]
            public string symbolName;
            /// <summary>
            /// Fixed at _MAX_PATH (260) bytes, including the terminator, so module names are
            /// limited to 259 characters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = _MAX_PATH)]
            public string moduleName;
            /// <summary>
            /// Holds PCDTYPEFLAG bits. MEDIA or BLOCKS select whole groups at once.
            /// </summary>
            public uint typeFlags;//Entry types in data filter
            /// <summary>
            /// Holds PCDSCOPEFLAG bits.
            /// </summary>
            public uint scopeFlags;//Scope flags in data filter
            public uint byValue;//If by value, only types INPUT..KLITERAL are applicable
            public uint value;
        }


        /// <summary>
        /// Packed layout of 81 + 81 + 4*1 + 4 + 4 = 174 bytes. It is passed by reference to
        /// PcdFileGetNextCalledBlock, which writes the Out fields back.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public struct PCDSYM
        {
            /* :20:The symbol name
             * :20:Comment text from xAG tree node. Saved in xAG
             * :20:Out: Module number in which the symbol is defined
             * :20:Out: Symbol type read from xAG. Defined of TYPE
             * :20:Out: Symbol base units defined UNITS
             * :20:Out: Various symbol flags defined PCDSYMFLAG
             * :20:Out: Symbol value
             * :20:Out: 0 for simple pcd symbols. 
             */

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PCD_MAXSYMBOLLEN + 1)]
            public string lpszSymbolName;
            /// <summary>
            /// Holds 80 comment characters plus the terminator. Longer text is truncated when
            /// marshalled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PCD_MAXCOMMENTLEN + 1)]
            public string lpszComment;
            public byte Module;
            /// <summary>
            /// One byte holds a TYPE value, and the highest defined value, 26, fits.
            /// </summary>
            public byte Type;
            /// <summary>
            /// Only the low bits selected by UNITS.PCD_UNITSMASK (7) carry the units value.
            /// </summary>
            public byte Units;
            /// <summary>
            /// One byte holds PCDSYMFLG bits. The highest flag, 0x80, still fits.
            /// </summary>
            public byte Flags;
            /// <summary>
            /// Signed here, whereas PCDSYM2.Value is unsigned. Cast between them as bit patterns,
            /// not as numbers.
            /// </summary>
            public int Value;
            public uint ArraySize;
        }

        /// <summary>
        /// Packed layout of 81 + 81 + 4 + 4 + 2 + 4 + 4 + 256 = 436 bytes. It is shared by
        /// PcdDataListGet, PcdDataListFind, PcdSym2ToStr and PcdCreateXrefDlg, so its field order
        /// and types must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public struct PCDSYM2
        {
            /*
             * :20:The symbol name
             * :20:Comment text from xAG tree node. Saved in xAG
             * :20:Out: Module number in which the symbol is defined
             * :20:Out: Symbol type read from xAG. Defined of TYPE
             * :20:Out: Symbol base units defined UNITS
             * :20:Out: Various symbol flags defined PCDSYMFLAG
             * :20:Out: Symbol value
             * :20:Out: 0 for simple pcd symbols. 
             * :20:Out: Xref block offset for this symbol. 0 if no Xref table available
             * :20:Out: Index of this symbol into the datalist.
             */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PCD_MAXSYMBOLLEN + 1)]
            public string SymbolName;		/* The symbol name */
            /// <summary>
            /// Holds 80 comment characters plus the terminator, matching PCD_MAXCOMMENTLEN.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PCD_MAXCOMMENTLEN + 1)]
            public string Comment;			/* Comment text from the xAG arraySize */
            public byte Module;		/* Out: Module number in which the symbol is defined */
            public byte Type;		/* Out: Symbol type */
            public byte Units;		/* Out: Symbol base units */
            public byte Flags;		/* Out: Various symbol flags */
            public uint Value;		/* Out: Symbol value */
            /// <summary>
            /// This is two bytes wide, and with Pack = 1 it is immediately followed by XrefOffset
            /// at an odd-aligned offset of 172.
            /// </summary>
            public ushort ArraySize;	/* Out: Number of words in this symbol array */
            /// <summary>
            /// Zero means no cross-reference table exists for this symbol.
            /// </summary>
            public uint XrefOffset;	/* Out: Xref block offs for this symbol. 0 if no Xref table available. */
            /// <summary>
            /// Reusing this index with PcdDataListGet addresses the same entry only while the list
            /// is not rebuilt or resorted.
            /// </summary>
            public uint Index;		/* Out: Index of this symbol into the datalist. */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string sExpression;	/* Out: Expression of the symbol's definition */
        }

        /// <summary>
        /// The record structs carry this value in a single byte. There, DONTKNOW (-1) reads as 255
        /// unless the byte is reinterpreted as sbyte before the cast.
        /// </summary>
        public enum PCD_CB : int
        {
            DONTKNOW =			-1,
            UNCHANGED =			0,
            CHANGED =			1,
            BIGGER =			2,
            SMALLER =			3,
            ADDED =			4,
            DELETED =			5,
            TYPECHANGED =		6
        }

        /// <summary>
        /// Packed layout of 1 + 1 + 2 + 4*5 + 2 = 26 bytes. It is filled by PcdBlockInfoGetEx.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public struct PCDBLOCKINFOREC
        {
            public byte segment;
            /// <summary>
            /// Only a byte is stored here, while the block APIs take the block type as an int.
            /// </summary>
            public byte type;
            /// <summary>
            /// Block numbers are limited to 0..65535 by this field.
            /// </summary>
            public ushort number;
            public uint offset;
            public uint size;
            public uint fileOffset;
            public uint sum, bcc;
            public ushort crc;
        }

        /// <summary>
        /// Packed layout of 2 + 1 + 1 + 4*4 = 20 bytes. Unlike PCDBLOCKDOWNLOADLISTREC, the number
        /// comes first here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public struct PCDCHANGEDBLOCKREC
        {
            public ushort number;
            public byte type;
            /// <summary>
            /// For an ADDED block the old size and offset carry no prior block, and for a DELETED
            /// block the new ones carry no current block. Which pair applies depends on this
            /// status.
            /// </summary>
            public byte status;     /* enum PCD_CB: CHANGED; BIGGER; SMALLER; ADDED; DELETED; TYPECHANGED */
            public uint newSize;
            public uint newOffset;
            public uint oldSize;
            public uint oldOffset;
        };

        /// <summary>
        /// Packed layout of 4*1 + 2 + 4*4 = 22 bytes. The field order differs from
        /// PCDCHANGEDBLOCKREC, so the two records cannot be copied field for field by position.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public struct PCDBLOCKDOWNLOADLISTREC
        {
            /// <summary>
            /// One byte, read alongside the segment number passed to PcdFileGetNextBlock.
            /// </summary>
            public byte segment;    /* Segment */
            public byte status;     /* Status: enum PCD_CB */
            public byte flags;      /* Block flags;          obs */
            public byte type;       /* Block type */
            public ushort number;   /* Block number */
            public uint newSize;    /* Size of the new block */
            public uint newOffset;  /* Address of the new block */
            public uint oldSize;    /* Size of the old block */
            public uint oldOffset;  /* Address of the old block */
        }

        /// <summary>
        /// Three uints, 12 bytes. This is the extended-section counterpart to the code and text
        /// triples in PCDHEADER.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public struct PCDEXT
        {
            public uint ExtStart;			/* Extended section base address */
            public uint ExtUsed;			/* Extended section used size */
            public uint ExtFree;			/* Extended section free size */
        }

        /// <summary>
        /// Packed layout of 260 + 3*4 = 272 bytes. Arrays of these are marshalled element by
        /// element, so numRecs must not exceed the array length.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public struct PCDDNLDFILEREC
        {
            /// <summary>
            /// Holds 259 characters plus the terminator. Longer relative paths are truncated.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = _MAX_PATH)]
            public string szRelPath;		/* LPCSTR: Relative path to the file (excluding the file) */
            public UInt32 type;			    /* uint: Block type */
            public UInt32 number;		    /* uint: Block number */
            /// <summary>
            /// Zero marks a valid entry, so check it before using type and number.
            /// </summary>
            public UInt32 status;		    /*uint: Condition code indicating changes to this block.
                                                    zero if this entry contains valid data */
        };

        #endregion
        /*
         * Description : Handle types
         */

        [StructLayout(LayoutKind.Sequential)]
        public struct HPCDFILE
        {
            /// <summary>
            /// Each handle wraps a single pointer, so it has pointer size and passes by value
            /// exactly like the native opaque handle. A zero handle means the value was never set
            /// or opening failed.
            /// </summary>
            public System.IntPtr handle;
        }

        /// <summary>
        /// This is a separate struct per handle kind so that the compiler rejects passing, for
        /// example, a data-list handle to a PcdFile call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct HPCDDATALIST
        {
            public System.IntPtr handle;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct HPCDSYMUSEDTABLE
        {
            public System.IntPtr handle;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct HPCDCHANGEDBLOCKLIST
        {
            public System.IntPtr handle;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct HPCDBLOCKDOWNLOADLIST
        {
            public System.IntPtr handle;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct HPCDBLOCKINFO
        {
            public System.IntPtr handle;
        }

        /// <summary>
        /// These bits can be combined, so both info kinds can be selected in one call.
        /// </summary>
        [Flags]
        public enum PCDINFO : uint
        {
            BUILDINFO = 0x00000001u,
            PCDINFO = 0x00000002u
        }


        #endregion

        #region Constants
        /// <summary>
        /// This must match the literal used in every DllImport attribute above. Attribute arguments
        /// cannot reference it indirectly, so the two are kept in step by hand.
        /// </summary>
        public const string SASMDLL = "Sasm32.dll";

        /// <summary>
        /// This is the Windows MAX_PATH of 260, including the terminating zero. Every path-sized
        /// ByValTStr field above uses it.
        /// </summary>
        public const int _MAX_PATH = 260;
        #endregion
    }
}
