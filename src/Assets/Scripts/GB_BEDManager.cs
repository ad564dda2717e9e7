/*
 * Splits annotation text files into one ".bed" file per key, where the key is the first tab- or
 * comma-separated field of each row, and writes them to a folder named after the source file; it
 * can also delete such outputs. The in-memory path parses a whole string into the shared res
 * dictionary, which SaveResult and PrintResult then read, so a parse must run first. The streaming
 * coroutine instead copies rows from disk straight into per-key writers. Coroutines report through
 * the public progress fields and the complete and comp flags, which callers read between frames.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.IO;
using System;
using System.Text;

public class GB_BEDManager : FileManager {
    
    /// <summary>
    /// Maps each key to the rows that carried it, in file order, with each row kept as its split
    /// fields; it is replaced on every parse, so groups from an earlier file are lost.
    /// </summary>
    public Dictionary<string, List<string[]>> res;
    #region Properties
    /// <summary>
    /// Fraction from 0 to 1; the streaming load adds each row's share of its file divided by the
    /// file count and ends at 1.
    /// </summary>
    public float loadingProgress = 0;
    /// <summary>
    /// Holds bytes read so far during the streaming load but paths handled so far during deletion;
    /// the _d field holds the matching total, either the file size or the path count.
    /// </summary>
    public float loadingProgress_n = 0;
    public float loadingProgress_d = 0;
    public int file_current = 0;
    public int file_count = 0;

    public string file_current_name = "";

    public float savingProgress = 0;
    public float clearingProgress = 0;

    public int numerator;
    public int denominator;

    /// <summary>
    /// complete turns true when either load coroutine finishes and comp when deletion finishes;
    /// Start clears both, the streaming load clears complete and deletion clears comp as each
    /// begins.
    /// </summary>
    public bool complete = false;
    public bool comp = false;

    #endregion

    public LogSystem LogSystem;

    // Start is called before the first frame update
    void Start() {
        complete = false;
        comp = false;
        clearingProgress = 0;
        loadingProgress = 0;
        savingProgress = 0;
    }

    // Update is called once per frame
    void Update() {
    }

    /// <summary>
    /// Synchronous path: reads the whole file through the inherited LoadFile, groups its rows into
    /// res, then writes them under a folder named after the file without its extension, so
    /// "genes.csv" gives a "genes" folder.
    /// </summary>
    public void ManageAnnotationData(string fileName) {
        string data = LoadFile(fileName);
        ReadAndParse(data);
        SaveResult(Path.GetFileNameWithoutExtension(fileName));
    }

    /// <summary>
    /// Deletes each path in list order and spreads clearingProgress evenly, so four paths advance
    /// it by 0.25 each; an empty list still logs, sets clearingProgress to 1 and sets comp.
    /// </summary>
    public IEnumerator DeleteAnnotationData(List<string> filePaths) {
        LogSystem.Log("==================================================");
        LogSystem.Log("<b>DELETE ANNOTATION FILES:</b> ");
        LogSystem.Log("==================================================");

        comp = false;
        clearingProgress = 0;

        float clearingProgressLocal = 0;

        float timePerDeletion = 0;
        file_current_name = "";

        loadingProgress_n = 0;
        loadingProgress_d = filePaths.Count;

        if (filePaths.Count != 0)
        {
            timePerDeletion = 1f / filePaths.Count;
        }
            

        Debug.Log("Coroutine started.");
        yield return null;

        int deletions = 0;

        foreach (string fPath in filePaths) {
            loadingProgress_n++;

            file_current_name = fPath;

            // A path with no extension is treated as a directory; Directory.Delete without the
            // recursive flag throws on a non-empty directory, so the files inside must appear
            // earlier in the list.
            if (Path.GetExtension(fPath) == "") {
                // is directory
                Directory.Delete(fPath);
                clearingProgressLocal += timePerDeletion;
                clearingProgress = clearingProgressLocal;

            } else {
                // is file
                File.Delete(fPath);
                // .meta files are removed too but are neither logged nor counted, so a list
                // holding only .meta files reports that no annotation files were found.
                if (Path.GetExtension(fPath) != ".meta")
                {
                    LogSystem.Log(fPath);
                    deletions += 1;
                }
                clearingProgressLocal += timePerDeletion;
                clearingProgress = clearingProgressLocal;
            }

            LogSystem.LogLine("DELETING ANNOTATIONS --- PROGRESS " +
                            (clearingProgressLocal * 100) + "% ");
        }

        if (deletions == 0)
        {
            LogSystem.Log("No annotation files found");
        }

        LogSystem.Log("--------------------------------------------------");
        clearingProgress = 1.0f;
        loadingProgress = 0.0f;
        comp = true;

        yield return null;
        Debug.Log("Total Time : " + Time.time);

        Debug.Log("Coroutine finished !");
        Debug.Log("loading progress indicator: " + clearingProgress);
    }


    /// <summary>
    /// Streams each file row by row into "&lt;dir&gt;/&lt;name&gt;/&lt;key&gt;.bed" files and skips
    /// any source whose output folder already exists, so a file is split only once until that
    /// folder is deleted. Consecutive rows with the same key go through one writer, and a key that
    /// returns later reopens its file in append mode.
    /// </summary>
    public IEnumerator ManageAnnotationDataNewVer4(List<string> filePaths) {
        LogSystem.Log("==================================================");
        LogSystem.Log("<b>LOAD ANNOTATIONS:</b> ");
        LogSystem.Log("==================================================");



        complete = false;
        loadingProgress = 0;
        loadingProgress_n = 0;
        loadingProgress_d = 0;
        file_current = 0;
        file_current_name = "";
        file_count = filePaths.Count;

        float loadingProgressLocal = 0;

        LogSystem.Log("TOTAL FILEPATHS: " + filePaths.Count);

        Debug.Log("Coroutine started.");
        yield return null;

        print("ANNOTATIONS RELOAD ::: size " + filePaths.Count);
        foreach (string rawFilePath in filePaths) {
            file_current += 1;
            file_current_name = rawFilePath;
            long fileSize = new FileInfo(rawFilePath).Length;

            string previousKey = null;

            Debug.Log(rawFilePath);
            if (!Directory.Exists(Path.GetDirectoryName(rawFilePath) + "/" + Path.GetFileNameWithoutExtension(rawFilePath))) {
                print("DIRECTORY DOESNT EXISTS");
                Directory.CreateDirectory(Path.GetDirectoryName(rawFilePath) + "/" + Path.GetFileNameWithoutExtension(rawFilePath));
                LogSystem.Log("\n<b>CREATE DIRECTORY + SUB FILES:</b>\n" + Path.GetDirectoryName(rawFilePath) + "/" + Path.GetFileNameWithoutExtension(rawFilePath));
                using (StreamReader sr = new StreamReader(rawFilePath)) {
                    print("USING STREAMREADER");
                    string line = sr.ReadLine();
                    StreamWriter sw = null;

                    int counter = 0;
                    int rowCounter = 0; // for debugging reasons

                    long fileSizeSoFar = 0;

                    // Each pass of this outer loop handles one run of rows that share a key; when
                    // the inner loop stops on a new key, line and rawRow already hold that row, so
                    // the next pass processes it without reading again.
                    while (line != null) {
                        string rawRow = line;
                        fileSizeSoFar += line.Length;
                        string[] fields = rawRow.Split(new char[]{'\t',','});
                        string key = fields[0];

                        // A row whose first field is empty, such as a blank line, is skipped and
                        // clears previousKey, so the next key opens a writer.
                        if (key != "") 
                        {
                            var resPath = Path.GetDirectoryName(rawFilePath) + "/" + Path.GetFileNameWithoutExtension(rawFilePath) + "/" + key + ".bed";
                            // A key such as "../x" would resolve outside the output folder, so its
                            // row is dropped instead of written.
                            if (!IsInsideFolder(Path.GetDirectoryName(rawFilePath) + "/" + Path.GetFileNameWithoutExtension(rawFilePath), resPath)) {
                                line = sr.ReadLine();
                                continue;
                            }
                            LogSystem.Log(resPath);
                            if (previousKey == null || previousKey != key) {
                                sw = new StreamWriter(resPath, true);
                                previousKey = key;
                            }


                            // The using block closes the writer when the run ends, which flushes
                            // that key's rows before another file is opened.
                            using (sw) {
                                while (line != null) {
                                    if (key != previousKey)
                                    {
                                        break;
                                    }

                                    sw.WriteLine(rawRow);
                                    previousKey = key;

                                    line = sr.ReadLine();
                                    if (line != null) {
                                        rawRow = line;
                                        fields = rawRow.Split(new char[] { '\t', ',' });
                                        key = fields[0];
                                    }

                                    fileSizeSoFar += Encoding.ASCII.GetByteCount(rawRow);
                                    
                                    // After every 2000 rows the coroutine yields one frame, so
                                    // large files are spread across frames instead of stalling
                                    // one.
                                    if (counter >= 2000) {
                                        counter = 0;
                                        yield return null;
                                    }

                                    // Each row adds its byte share of its file divided by the file
                                    // count: with two files, a 50-byte row of a 1000-byte file
                                    // adds 0.05 / 2 = 0.025.
                                    loadingProgressLocal += (((float)Encoding.ASCII.GetByteCount(rawRow)) / fileSize)
                                        / filePaths.Count;
                                    loadingProgress = loadingProgressLocal;
                                    loadingProgress_n = fileSizeSoFar;
                                    loadingProgress_d = fileSize;
                                    print("LOADING ANNOTATIONS --- PROGRESS " + loadingProgress + "% ");
                                    LogSystem.LogLine("LOADING ANNOTATIONS --- PROGRESS " + loadingProgress + "% ");

                                    counter++;
                                    rowCounter++;
                                }
                            }
                        } else {
                            line = sr.ReadLine();
                            previousKey = null;
                            continue;
                        }
                    }
                    LogSystem.LogLine("LOADING ANNOTATIONS --- PROGRESS " + 100 + "% ");
                }
            } else {
                print("DIRECTORY EXISTS :::" + Path.GetDirectoryName(rawFilePath) + "/" + Path.GetFileNameWithoutExtension(rawFilePath));
            }
            LogSystem.Log("\n-----");
            previousKey = null;
        }
        loadingProgress = 1;
        clearingProgress = 0;
        complete = true;
        yield return null;
        Debug.Log("Total Time : " + Time.time);

        Debug.Log("Coroutine finished !");
        Debug.Log("loading progress indicator: " + loadingProgress);
    }

    /// <summary>
    /// Scans the string character by character and cuts a row wherever the next character is '\n'
    /// or the text ends, then groups rows by their first field and drops rows whose first field is
    /// empty.
    /// </summary>
    public Dictionary<string, List<string[]>> ReadAndParse(string rawData) {
        this.res = new Dictionary<string, List<string[]>>();

        /*
        * rawData - all characters
        * charaNumber - all characters, excess counter
        * rowStart - start of the row we are analyzing (to know from where to where to cut-out -> one row)
        */
        for (int charaNumber = 0, rowStart = 0; charaNumber < rawData.Length; charaNumber++) {
            if (charaNumber == rawData.Length - 1 || rawData[charaNumber + 1] == '\n') {
                string[] fields = rawData.Substring(rowStart, charaNumber - rowStart + 1).Split(new char[] { '\t', ',' }); // cut out a row and split the fields
                string key = fields[0]; // key = DNA lable name
                if (key != "") {
                    if (res.ContainsKey(key)) { // key already exists
                        res[key].Add(fields);
                    } else { // key does not exists
                        List<string[]> row = new List<string[]>(); // add all fields (rows)
                        row.Add(fields);
                        res.Add(key, row);
                    }
                }
                // Skips past the newline: if a row ends at index 9 with '\n' at 10, the next row
                // starts at 11. A '\r' before the '\n' stays in the row's last field.
                rowStart = charaNumber + 2; // next row starts at charaNumber + 1 (\n) + 1 (range)
            }
        }

        return this.res;
    }

    /// <summary>
    /// Writes every key in res to "&lt;currentDirectory&gt;/&lt;folderName&gt;/&lt;key&gt;.bed",
    /// creates the folder on first use and skips keys whose path would leave that folder.
    /// </summary>
    public void SaveResult(string folderName) {
        foreach (string name in this.res.Keys) {
            string prevDir = currentDirectory;
            string resultData = ConstructRawData(res[name]); // get rawdata of files
            string localPath = currentDirectory + "/" + folderName; // current directory = localpath, plus the folder to which the .bed file systemaitcally assigned
            if (!IsInsideFolder(localPath, localPath + "/" + name + ".bed")) {
                continue;
            }
            if (!Directory.Exists(localPath)) {
                Directory.CreateDirectory(localPath); // create folder
            }
            // currentDirectory points at the output folder only around the SaveFile call and is
            // restored afterwards, so each later key still builds its folder from the original
            // directory.
            currentDirectory = localPath;
            SaveFile(name + ".bed", resultData);
            currentDirectory = prevDir;
        }
    }

    /// <summary>
    /// Rebuilds rows as tab-separated lines, so comma-separated input comes out tab-separated: the
    /// fields ["chr1", "10", "20"] become "chr1\t10\t20\n". Every row, the last included, ends with
    /// '\n'.
    /// </summary>
    public string ConstructRawData(List<string[]> parsedData) {
        string result = "";
        foreach (string[] fields in parsedData) {
            for (int i = 0; i < fields.Length; i++) {
                result += fields[i];
                if (i < fields.Length - 1) { // doesnt add \t to the last field take place
                    result += "\t";
                }
            }
            result += "\n";
        }
        return result;
    }

    /// <summary>
    /// Splits only on '\n' and '\t' and does no grouping; a trailing newline yields a last row
    /// holding one empty field.
    /// </summary>
    public string[][] Parse(string rawData) {
        string[] rows = rawData.Split('\n');
        string[][] result = new string[rows.Length][];
        for (int i = 0; i < rows.Length; i++) {
            result[i] = rows[i].Split('\t');
        }
        return result;
    }

    /// <summary>
    /// Coroutine form of ReadAndParse that yields at a row end once 200 or more characters have
    /// passed since the last yield, because counter grows per character but is checked only where a
    /// row ends.
    /// </summary>
    public IEnumerator ReadAndParse2(string rawData) {
        res = new Dictionary<string, List<string[]>>();
        for (int charaNumber = 0, rowStart = 0, counter = 0; charaNumber < rawData.Length; charaNumber++, counter++) {
            if (charaNumber == rawData.Length - 1 || rawData[charaNumber + 1] == '\n') {
            string[] fields = rawData.Substring(rowStart, charaNumber - rowStart + 1).Split(new char[] { '\t', ',' }); // cut out a row and split the fields
            string key = fields[0]; // key = DNA lable name
            Debug.Log(key);
                if (key != "") {
                    if (res.ContainsKey(key)) { // key already exists
                        res[key].Add(fields);
                    } else { // key does not exists
                              List<string[]> row = new List<string[]>(); // add all fields (rows)
                              row.Add(fields);
                        res.Add(key, row);
                    }
                }
                rowStart = charaNumber + 2; // next row starts at charaNumber + 1 (\n) + 1 (range)
                if (counter >= 200) {
                    counter = 0;
                    yield return null;
                }
            }
        }
        Debug.Log("Coroutine finished !");
    }

    /// <summary>
    /// Reads each named file from currentDirectory fully into res, yielding every 20000 rows, then
    /// writes one .bed file per key and yields after each. savingProgress grows by an equal share
    /// per key within an equal share per file, so two files with four keys each add 0.125 per key.
    /// With an empty list the loop never runs, and both progress fields go straight to 1.
    /// </summary>
    public IEnumerator ManageAnnotationDataNewVer(List<string> fileNames) {
        Debug.Log("Coroutine started.");
        yield return null;

        loadingProgress = 0f;
        savingProgress = 0f;

        float loadingProgressLocal = 0f;
        float savingProgressLocal = 0f;

        float factor = 1f / fileNames.Count;

        foreach (string fileName in fileNames) {
            // res is replaced for each file, so only the last file's groups remain once the
            // coroutine ends.
            res = new Dictionary<string, List<string[]>>();
            string localPath = currentDirectory + "/" + fileName;
            using (StreamReader sr = new StreamReader(localPath)) {
                string rawRow;
                int counter = 0;
                while ((rawRow = sr.ReadLine()) != null) {
                    string[] fields = rawRow.Split(new char[] { '\t', ',' });
                    string key = fields[0];

                    if (key != "") {
                        if (res.ContainsKey(key)) { // key already exists
                            res[key].Add(fields);
                        } else { // key does not exists
                            List<string[]> row = new List<string[]>(); // add all fields (rows)
                            row.Add(fields);
                            res.Add(key, row);
                        }
                    }

                    if (counter >= 20000) {
                        counter = 0;
                        yield return null;
                        Debug.Log(rawRow);
                    }
                    counter++;
                    loadingProgress = loadingProgressLocal;
                }
            }
            Debug.Log("Reading time : " + Time.time);
            foreach (string chr in res.Keys) {
                string prevDir = currentDirectory;
                string currentData = ConstructRawData(res[chr]);
                localPath = currentDirectory + "/" + Path.GetFileNameWithoutExtension(fileName);
                if (!IsInsideFolder(localPath, localPath + "/" + chr + ".bed")) {
                    continue;
                }
                if (!Directory.Exists(localPath)) {
                    Directory.CreateDirectory(localPath);
                }
                currentDirectory = localPath;
                SaveFile(chr + ".bed", currentData);
                currentDirectory = prevDir;
                savingProgressLocal += factor * (1.0f / res.Keys.Count);
                savingProgress = savingProgressLocal;
                Debug.Log(chr + ": done.");
                yield return null;
            }
        }
        loadingProgress = 1;
        savingProgress = 1;
        complete = true;
        Debug.Log("Total Time : " + Time.time);

        Debug.Log("Coroutine finished !");
    }

    /// <summary>
    /// Resolves both paths to absolute form and requires the file path to start with the folder
    /// plus a separator, so "/data/genes2/x.bed" does not count as inside "/data/genes". The
    /// comparison is ordinal and case-sensitive.
    /// </summary>
    private static bool IsInsideFolder(string folder, string filePath) {
        string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return Path.GetFullPath(filePath).StartsWith(fullFolder, StringComparison.Ordinal);
    }

    /// <summary>
    /// Logs every key of res with its rows as one Debug.Log message, joining fields with spaces and
    /// numbering each row from 0 within its key.
    /// </summary>
    public void PrintResult() {
        string debug = "";
        foreach (string chr in res.Keys) {
            int counter = 0;
            debug += "Key: " + chr + "\n";
            debug += "Content: \n";
            foreach (string[] fields in res[chr]) {
                for (int i = 0; i < fields.Length; i++) {
                    debug += fields[i] + " ";
                }
                debug += "ligne " + counter;
                counter++; debug += "\n";
            }
        }
        Debug.Log(debug);
    }
}
