/*
 * Builds a dependency tree for source files by scanning them for $INCLUDE, $LIB and $USE
 * directives and resolving each named file through a Scanner's search directories.
 * BuildDependencyList creates one root entry per input file and calls getDependencies, which
 * records timestamps, reads the file token by token and recurses into each newly found dependency
 * with its own Scanner. GlobalDependencyList is shared across the whole call, so a file named by
 * several others is one DependencyFileInfo object that appears in each parent's list and is
 * scanned once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace ElveRo.PG5.Build
{
    public class DependencyFileInfo
    {
        public string  sPath;
        public bool    bExists;
        public DateTime ModTime = DateTime.MaxValue;
        public DateTime CreationTime = DateTime.MaxValue;
        public DEPFILETYPE    FileType;

        /// <summary>
        /// Null until the file is scanned; holds objects shared through GlobalDependencyList, so
        /// one child can sit under several parents.
        /// </summary>
        public List<DependencyFileInfo> DependencyList;
    }

    public class DependencyChecker
    {
        protected System.Collections.CaseInsensitiveComparer m_comparer = new System.Collections.CaseInsensitiveComparer();
        /// <summary>
        /// Replaced by a new empty list at each BuildDependencyList call; each nested dependency is
        /// added once, matched by case-insensitive path, while root entries are never added.
        /// </summary>
        public List<DependencyFileInfo> GlobalDependencyList;

        public void BuildDependencyList(StringCollection searchDirs, String[] fileList, out List<DependencyFileInfo> DependencyList)
        {
            Scanner scanner = new Scanner();
            scanner.SetSearchDirs(searchDirs);

            DependencyList = new List<DependencyFileInfo>();
            GlobalDependencyList = new List<DependencyFileInfo>();

            foreach (String fileName in fileList)
            {
                DependencyFileInfo depFileInfo = new DependencyFileInfo();
                depFileInfo.FileType = DEPFILETYPE.MAIN;
                if (scanner.FindFilePath(fileName, out depFileInfo.sPath) == true)
                {
                    getDependencies(scanner, ref depFileInfo, 0);
                }
                // Every input name yields an entry, even one FindFilePath cannot locate; that
                // entry keeps bExists false and no dependency list.
                DependencyList.Add(depFileInfo);
            }
        }

        /// <summary>
        /// Fills depFileInfo from the file at its sPath. If a timestamp read throws, the entry is
        /// marked missing and left unscanned; if StartFileScan fails, bExists keeps its previous
        /// value. A FATAL token stops the scan but keeps the dependencies gathered so far.
        /// </summary>
        protected void getDependencies(Scanner scanner, ref DependencyFileInfo depFileInfo, int level)
        {
            try
            {
                depFileInfo.ModTime = System.IO.File.GetLastWriteTime(depFileInfo.sPath);
                depFileInfo.CreationTime = System.IO.File.GetCreationTime(depFileInfo.sPath);
            }
            catch (Exception)
            {
                depFileInfo.bExists = false;
                return;
            }

            // Cleared so that scanning the same entry again does not duplicate its children.
            if (depFileInfo.DependencyList != null)
                depFileInfo.DependencyList.Clear();

            if (scanner.StartFileScan(depFileInfo.sPath) == false)
                return;

            depFileInfo.bExists = true;

            if (depFileInfo.DependencyList == null)
                depFileInfo.DependencyList = new List<DependencyFileInfo>();

            String fileName = null;
            DEPFILETYPE depType = DEPFILETYPE.UKNOWN;

            for (;;)
            {
                ScannerToken token;
                token = scanner.NextToken();
                if (token == ScannerToken.EOF)
                    break;
                if (token == ScannerToken.FATAL)
                    return;
                if (token == ScannerToken.DIRECTIVE)
                {
                    fileName = null;
                    depType = DEPFILETYPE.UKNOWN;

                    if (scanner.CompareToken("$INCLUDE"))
                    {
                        scanner.ParseFileNameAndFind(out fileName);
                        depType = DEPFILETYPE.INCLUDE;
                    }
                    else if (scanner.CompareToken("$LIB"))
                    {
                        scanner.ParseFileNameAndFind(out fileName);
                        depType = DEPFILETYPE.LIB;
                    }
                    else if (scanner.CompareToken("$USE") == true)
                    {
                        // $USE needs an identifier and a comma before the file name, as in $USE X,
                        // file; any other shape leaves fileName null and the directive is ignored.
                        if (scanner.NextToken() == ScannerToken.IDENT)
                        {
                            if (scanner.NextToken() == ScannerToken.COMMA)
                            {
                                scanner.ParseFileNameAndFind(out fileName);
                                depType = DEPFILETYPE.USE;
                            }
                        }
                    }

                    if (depType != DEPFILETYPE.UKNOWN && fileName != null && fileName.Length > 0)
                    {
                        DependencyFileInfo globalDepFileInfo = null;
                        foreach (DependencyFileInfo info in GlobalDependencyList)
                        {
                            if (m_comparer.Compare(info.sPath, fileName) == 0)
                            {
                                globalDepFileInfo = info;
                                break;
                            }
                        }
                        // Files already seen are shared rather than scanned again
                        if (globalDepFileInfo == null)
                        {
                            globalDepFileInfo = new DependencyFileInfo();
                            // The entry joins the global list before its file is scanned, so a
                            // file that includes itself, directly or through others, finds this
                            // entry and the recursion stops.
                            GlobalDependencyList.Add(globalDepFileInfo);
                            depFileInfo.DependencyList.Add(globalDepFileInfo);
                            globalDepFileInfo.FileType = depType;
                            if (scanner.FindFilePath(fileName, out globalDepFileInfo.sPath) == true)
                            {
                                if (CanGetDependencies(globalDepFileInfo.sPath) == true)
                                {
                                    // A fresh Scanner is needed because the current one is still
                                    // positioned inside the parent file and resumes there after
                                    // the recursive call returns.
                                    Scanner newScanner = new Scanner();
                                    newScanner.SetSearchDirs(scanner.SearchDirs);
                                    getDependencies(newScanner, ref globalDepFileInfo, level + 1);
                                }
                                else
                                {
                                    globalDepFileInfo.ModTime = File.GetLastWriteTime(globalDepFileInfo.sPath);
                                    globalDepFileInfo.CreationTime = File.GetCreationTime(globalDepFileInfo.sPath);
                                }
                            }
                        }
                        else
                            depFileInfo.DependencyList.Add(globalDepFileInfo);
                    }
                }
                // Runs after every token, so only the first token of each line can start a
                // directive; the rest of the line is never examined.
                scanner.SkipLine();
            }
        }

        public bool CanGetDependencies(string sFilePath)
        {
            // The extension match ignores case, so FILE.OBJ returns false; a path without an
            // extension falls through to true.
            switch (Path.GetExtension(sFilePath).ToLower())
            {
                case ".obj":
                case ".obl":
                    return false;
                default:
                    return true;
            }
        }

    }
}
