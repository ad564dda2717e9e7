/*
 * Splits large text files into folders of smaller chunk files and reads sequence ranges back from
 * those chunks. The long-running work is written as Unity coroutines that yield between batches so
 * frames keep rendering. The ManageSequenceData variants cut a FASTA file into numbered .fa chunks
 * of 8000 lines, which GiveSequence and GiveSequenceV2 locate by arithmetic on line length.
 * ManageSequenceDataV3 splits a tab- or comma-separated file into one .bed file per first-column
 * key, and DeleteAnnotationGenes removes files or folders. The public progress fields and the
 * complete/comp flags are updated as these coroutines run, and a source whose output folder
 * already exists is not split again.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GB_SequenceManager : FileManager
{
    public Dictionary<string, List<string[]>> res;

    /// <summary>
    /// Fraction from 0 to 1 of ASCII bytes processed across all input files, where each file can
    /// contribute at most 1/fileCount.
    /// </summary>
    public float loadingProgress;

    /// <summary>
    /// Raw counts behind the bar: bytes read and the file size in ManageSequenceDataV3, or items
    /// deleted and the item total in DeleteAnnotationGenes.
    /// </summary>
    public float loadingProgress_n;
    public float loadingProgress_d;

    /// <summary>
    /// 1-based number of the file ManageSequenceDataV3 is splitting, out of file_count.
    /// file_current_name holds the path being split or deleted.
    /// </summary>
    public int file_current;
    public int file_count;
    public string file_current_name = "";
    

    public float clearingProgress;
    /// <summary>
    /// Set true when DeleteAnnotationGenes finishes; complete plays the same role for the split
    /// coroutines.
    /// </summary>
    public bool comp;

    public float savingProgress;
    public bool complete;
    /// <summary>
    /// Holds the range extracted by GiveSequenceV2, because a coroutine cannot return a value. It
    /// stays null until the end of the range is reached, and resetResult clears it again.
    /// </summary>
    public string result;

    // Start is called before the first frame update
    void Start()
    {
        resetResult();
        complete = false;
        comp = false;
        loadingProgress = 0;
        savingProgress = 0;
        clearingProgress = 0;
    }

    public void resetResult()
    {
        result = null;
    }

    /// <summary>
    /// Splits on '\n' and then '\t' without trimming. A CRLF line keeps '\r' on its last column,
    /// and a trailing newline gives a final row holding one empty string.
    /// </summary>
    public string [][] Parse(string rawData)
    {
        string[] rawRows = rawData.Split('\n');
        string[][] rowsOfColumns = new string[rawRows.Length][];

        for (int i = 0; i < rawRows.Length; i++)
        {
            rowsOfColumns[i] = rawRows[i].Split('\t');
        }

        return rowsOfColumns;
    }

    

    /// <summary>
    /// Reads each named file from currentDirectory and copies its non-empty lines, header included,
    /// into folder/&lt;index&gt;.fa chunks of up to 8000 lines, with the folder named after the
    /// file without extension.
    /// </summary>
    public IEnumerator ManageSequenceData(List<string> fileNames)
    {
        loadingProgress = 0;
        float loadingProgressLocal = 0;
        int counter;

        Debug.Log("Coroutine started.");
        yield return null;

        foreach (string currentFileName in fileNames)
        {
            string filePath = currentDirectory + "/" + currentFileName;

            // Byte length of the whole file, used as the progress denominator for its lines.
            long fileSize = new FileInfo(filePath).Length;

            string folderToWritePath = currentDirectory + "/" + Path.GetFileNameWithoutExtension(currentFileName);
            // When the output folder already exists the file is skipped, and its share of progress
            // is never added. The final loadingProgress = 1 covers that gap.
            if (!System.IO.Directory.Exists(folderToWritePath))
            {
                System.IO.Directory.CreateDirectory(folderToWritePath);

                using (StreamReader sr = new StreamReader(filePath))
                {
                    string line = sr.ReadLine();

                    // Split in files
                    counter = 0;
                    int counter_reset = 8000; // numbner of lines in one file, 8000 lines give around 2MB each file
                    int fileIndex = 0;
                    string writeFilePath = folderToWritePath + "/" + fileIndex + ".fa";


                    // Opened in append mode, so lines are added after anything already in a chunk
                    // file of the same name.
                    StreamWriter sw = new StreamWriter(writeFilePath, true);

                    while (line != null)
                    {
                        string rawRow = line;

                        if (rawRow != "")
                        {

                            // Reached after the inner loop stopped at 8000 lines. It moves to the
                            // next numbered chunk, so after 16000 written lines the writer is on
                            // 2.fa.
                            if (counter >= counter_reset)
                            {
                                counter = 0;
                                fileIndex++;
                                writeFilePath = folderToWritePath + "/" + fileIndex + ".fa";
                                sw = new StreamWriter(writeFilePath, true);
                                yield return null;

                            }
                            // The using disposes the current writer when the inner loop stops,
                            // which flushes that chunk before the next one is opened.
                            using (sw)
                            {
                                // Writes the pending line and then reads ahead. At end of stream
                                // rawRow keeps the last line, because line is only copied into it
                                // when not null.
                                while (line != null && counter < counter_reset)
                                {
                                    sw.WriteLine(rawRow);

                                    line = sr.ReadLine();
                                    if (line != null)
                                    {
                                        rawRow = line;
                                    }

                                    if (counter >= 8000)
                                    {
                                        counter = 0;
                                        yield return null;
                                    }
                                    // https://stackoverflow.com/questions/8700841/string-length-in-bytes-in-c-sharp
                                    loadingProgressLocal += (float)System.Text.Encoding.ASCII.GetByteCount(rawRow) / fileSize / fileNames.Count;
                                    // Adds this line's ASCII byte count as a share of its file and
                                    // of the file count, with newline bytes not counted. For
                                    // example, a 60-byte line in a 60,000-byte file, with two
                                    // files, adds 0.0005.
                                    loadingProgress = loadingProgressLocal;


                                    counter++;
                                }
                            }
                        } else
                        {
                            line = sr.ReadLine();
                        }
                    }
                }
            }
        }


        // Set to 1 at the end because skipped files and uncounted newlines keep the running sum
        // below 1.
        loadingProgress = 1;
        complete = true;

        yield return null;

        Debug.Log("Total Time : " + Time.time);
        Debug.Log("Coroutine finished !");
        Debug.Log("loading progress indicator: " + loadingProgress);

    }

    /// <summary>
    /// Same chunking as ManageSequenceData, but the first line is read and dropped, so the chunks
    /// hold only sequence lines. GiveSequence's chunk arithmetic relies on that. Progress counts
    /// the look-ahead line rather than the line just written.
    /// </summary>
    public IEnumerator ManageSequenceDataV2(List<string> fileNames)
    {
        loadingProgress = 0;
        float loadingProgressLocal = 0;
        int counter;

        Debug.Log("Coroutine started.");
        yield return null;

        foreach (string currentFileName in fileNames)
        {
            string filePath = currentDirectory + "/" + currentFileName;

            long fileSize = new FileInfo(filePath).Length;

            string folderToWritePath = currentDirectory + "/" + Path.GetFileNameWithoutExtension(currentFileName);
            if (!System.IO.Directory.Exists(folderToWritePath))
            {
                System.IO.Directory.CreateDirectory(folderToWritePath);

                using (StreamReader sr = new StreamReader(filePath))
                {
                    string line = sr.ReadLine();

                    // First two lines are for metadata and description, only the second line is used
                    // The first line is: ">chr1 dna:chromosome chromosome:GRCh38:1:1:248956422:1 REF"
                    // The first line is needed for metadata to tell the chromosome number
                    line = sr.ReadLine();

                    // Split in files
                    counter = 0;
                    int counter_reset = 8000; // numbner of lines in one file, 8000 lines give around 2MB each file
                    int fileIndex = 0;
                    string writeFilePath = folderToWritePath + "/" + fileIndex + ".fa";


                    // The writer for chunk 0 is created before the loop; later chunks are opened
                    // when counter reaches counter_reset.
                    StreamWriter sw = new StreamWriter(writeFilePath, true);

                    while (line != null)
                    {
                        if (line != "")
                        {

                            if (counter >= counter_reset)
                            {
                                counter = 0;
                                fileIndex++;
                                writeFilePath = folderToWritePath + "/" + fileIndex + ".fa";
                                sw = new StreamWriter(writeFilePath, true);
                                yield return null;

                            }
                            using (sw)
                            {
                                while (line != null && counter < counter_reset)
                                {
                                    sw.WriteLine(line);

                                    line = sr.ReadLine();

                                    

                                    if (counter >= 8000)
                                    {
                                        counter = 0;
                                        yield return null;
                                    }
                                    // Only the look-ahead line is counted, and only when present.
                                    // The header and the first sequence line therefore never add
                                    // to progress.
                                    if (line != null)
                                    {
                                        // https://stackoverflow.com/questions/8700841/string-length-in-bytes-in-c-sharp
                                        loadingProgressLocal += (float)System.Text.Encoding.ASCII.GetByteCount(line) / fileSize / fileNames.Count;
                                        loadingProgress = loadingProgressLocal;
                                    }
                                        
                                    


                                    counter++;
                                }
                            }
                        }
                        else
                        {
                            line = sr.ReadLine();
                        }
                    }
                }
            }
        }


        loadingProgress = 1;
        complete = true;

        yield return null;

        Debug.Log("Total Time : " + Time.time);
        Debug.Log("Coroutine finished !");
        Debug.Log("loading progress indicator: " + loadingProgress);

    }

    /// <summary>
    /// Splits each file by its first column, using tab or comma as separators, and writes runs of
    /// consecutive rows with the same key to folder/&lt;key&gt;.bed beside the source. For example,
    /// rows starting chr1, chr1, chr2 go to chr1.bed and then chr2.bed. Writers append, so a key
    /// that appears again later in the file is added to its existing file. Rows with an empty first
    /// column are not written.
    /// </summary>
    public IEnumerator ManageSequenceDataV3(List<string> filePaths)
    {
        complete = false;
        loadingProgress = 0;
        loadingProgress_n = 0;
        loadingProgress_d = 0;
        file_current = 0;
        file_current_name = "";

        float loadingProgressLocal = 0;

        int counter;
        // file_count and file_current give an "n of total" file counter alongside the byte
        // progress.
        file_count = filePaths.Count;

        yield return null;

        foreach (string filePath in filePaths)
        {
            file_current++;
            file_current_name = filePath;
            string fileName = Path.GetFileName(filePath);
            long fileSize = new FileInfo(filePath).Length;
            // Key of the run being written. Null forces a new writer at the next non-empty key.
            string previousKey = null;
            Debug.Log(filePath);
            // The output folder sits beside the source file and is named after it without
            // extension, so /data/genes.bed gives /data/genes/.
            string folderToWritePath = Path.GetDirectoryName(filePath) + "/" + Path.GetFileNameWithoutExtension(fileName);
            

            if (!System.IO.Directory.Exists(folderToWritePath))
            {
                System.IO.Directory.CreateDirectory(folderToWritePath);

                using (StreamReader sr = new StreamReader(filePath))
                {
                    string line = sr.ReadLine();

                    // Split in files
                    StreamWriter sw = null;
                    counter = 0;
                    // Yield interval in rows written, not a file size.
                    int counter_reset = 2000;
                    long fileSizeSoFar = 0;
                    

                    while (line != null)
                    {
                        // fileSizeSoFar adds characters here and ASCII bytes below. It is
                        // published as loadingProgress_n against loadingProgress_d, the file
                        // length.
                        fileSizeSoFar += line.Length;
                        string rawRow = line;

                        string[] rowOfColumns = rawRow.Split(new char[] { '\t', ',' });
                        string key = rowOfColumns[0];
                        
                        
                        if (key != "")
                        {
                            string writeFilePath = folderToWritePath + "/" + key + ".bed";
                            // A writer is opened at each change of key, and the using below closes
                            // it when the run of equal keys ends.
                            if (previousKey == null || previousKey != key)
                            {
                                print("path " + writeFilePath);
                                sw = new StreamWriter(writeFilePath, true);
                                previousKey = key;
                            }
                            using (sw)
                            {
                                // Writes rows until the read-ahead key differs. The differing row
                                // stays in line for the outer loop, which re-splits it and opens a
                                // writer for its key.
                                while (line != null && key == previousKey)
                                {


                                    sw.WriteLine(rawRow);

                                    previousKey = key;
                                    line = sr.ReadLine();

                                    if (line != null)
                                    {
                                        rawRow = line;
                                        rowOfColumns = rawRow.Split(new char[] { '\t', ',' });
                                        key = rowOfColumns[0];

                                    }
                                    


                                    fileSizeSoFar += System.Text.Encoding.ASCII.GetByteCount(rawRow);



                                    // Yields every 2000 written rows. counter carries across runs
                                    // within a file and is reset per file.
                                    if (counter >= counter_reset)
                                    {
                                        counter = 0;
                                        yield return null;
                                    }



                                    // https://stackoverflow.com/questions/8700841/string-length-in-bytes-in-c-sharp
                                    loadingProgressLocal += (float)System.Text.Encoding.ASCII.GetByteCount(rawRow) / fileSize / filePaths.Count;
                                    loadingProgress = loadingProgressLocal;
                                    loadingProgress_n = fileSizeSoFar;
                                    loadingProgress_d = fileSize;

                                    counter++;
                                }
                            }
                        }
                        else
                        {
                            // An empty key, such as a blank line, ends the current run. The next
                            // non-empty row then opens a writer even if its key matches the
                            // previous one.
                            line = sr.ReadLine();
                            previousKey = null;
                        }
                    }
                    sw = null;
                }
            }
            previousKey = null;

        }


        loadingProgress = 1f;
        clearingProgress = 0;
        complete = true;

        yield return null;

        Debug.Log("Total Time : " + Time.time);
        Debug.Log("Coroutine finished !");
        Debug.Log("loading progress indicator: " + loadingProgress);

    }


    /// <summary>
    /// Deletes one path per frame. A path with no extension goes to Directory.Delete, which is
    /// called without the recursive flag and so throws IOException on a non-empty folder; other
    /// paths go to File.Delete. Progress rises by 1/count per item, so four paths give steps of
    /// 0.25.
    /// </summary>
    public IEnumerator DeleteAnnotationGenes(List<string> filePaths)
    {
        comp = false;
        clearingProgress = 0;
        float clearingProgressLocal = 0;
        float timePerDeletion = 0;
        file_current_name = "";
        loadingProgress_n = 0;
        loadingProgress_d = filePaths.Count;

        // Guards the division. With an empty list the loop does nothing and clearingProgress goes
        // straight to 1.
        if(filePaths.Count != 0)
        {
            timePerDeletion = 1f / filePaths.Count;
        }
        

        Debug.Log("Coroutine started.");
        yield return null;

        foreach (string filePath in filePaths)
        {
            loadingProgress_n++;
            file_current_name = filePath;

            if(Path.GetExtension(filePath) == "")
            {
                Directory.Delete(filePath);
            }
            else
            {
                File.Delete(filePath);
            }
            yield return null;
            clearingProgressLocal += timePerDeletion;
            clearingProgress = clearingProgressLocal;
        }

        clearingProgress = 1;
        loadingProgress = 0;
        comp = true;

        yield return null;

        Debug.Log("Total Time : " + Time.time);
        Debug.Log("Coroutine finished !");
        Debug.Log("loading progress indicator: " + loadingProgress);
    }

    /// <summary>
    /// Returns the bases from chrStartIndex to chrEndIndex inclusive, both 1-based, for
    /// chr&lt;n&gt;. It reads chunk files under currentDirectory/chr&lt;n&gt;/ and takes the line
    /// length from the second line of chr&lt;n&gt;.fa. Every chunk line is assumed to have that
    /// same length.
    /// </summary>
    public string GiveSequence(int chrNumber, int chrStartIndex, int chrEndIndex)
    {
        if (chrEndIndex < chrStartIndex)
        {
            throw new Exception("Error ! chrEndIndex must be higher than chrStartIndex.");
        }

        // Converted to 0-based indices, which all the arithmetic below uses.
        int startIndex = chrStartIndex - 1;
        int endIndex = chrEndIndex - 1;

        int lineLength;
        using (StreamReader sr = new StreamReader(currentDirectory + "/" + "chr" + chrNumber + ".fa"))
        {
            sr.ReadLine(); // metadata
            lineLength = sr.ReadLine().Length;
        }


        string sequence = "";
        int fileLineLength = 8000;

        string chrName = "chr" + chrNumber;

        // A chunk holds 8000 lines of lineLength bases. With 60-base lines a chunk spans 480000
        // bases, so 0-based index 500000 is in chunk 1, on line (500000 % 480000) / 60 = 333.
        int startFileNumber = startIndex / (fileLineLength * lineLength);
        int startLineNumber = (startIndex % (fileLineLength * lineLength)) / lineLength;

        int currentIndex = startIndex;
        int currentFileNumber = startFileNumber;

        string filePathRead = currentDirectory + "/" + chrName + "/" + currentFileNumber + ".fa";
        StreamReader sr2 = new StreamReader(filePathRead);

        Debug.Log("StartFileNumber: " + startFileNumber);
        Debug.Log("StartLineNumber: " + (startLineNumber + 1));
        // The using disposes the current chunk's reader once that file is exhausted, and a reader
        // for the next chunk is opened at the bottom of the loop.
        while (currentIndex <= endIndex)
        {
            // If we have to read more than one file for a sequence
            using (sr2)
            {
                string line = "";
                // If we are in the first file, we skip lines and characters so that we are right at the pivot (start of the range)
                if (currentIndex == startIndex)
                {
                    line = sr2.ReadLine();
                    for (int i = 0; i < startLineNumber; i++)
                    {
                        line = sr2.ReadLine();
                    }
                    // In cas that, shorten sequence length
                    // (This indicates a crossover within the first file and done before we reach a file transition)
                    // chrStartIndex % line.Length is the number of chracters to skip
                    // if (chrStartIndex % line.Length) + (chrEndIndex-chrStartIndex) >= line.Length
                    // This means that even if first line within startIndex and endIndex, the range still overflows
                    // For example, even if it's the first line of first file, endIndex = 116 and lineLength = 60
                    if (((startIndex % line.Length) + (endIndex - startIndex)) >= line.Length)
                    {
                        // The range runs past this line, so the tail from the start offset is
                        // taken. For example, offset 20 in a 60-base line appends 40 bases and
                        // advances currentIndex by 40.
                        sequence += line.Substring(startIndex % line.Length);
                        currentIndex += line.Substring(startIndex % line.Length).Length;
                    }
                    else
                    {
                        // The range fits in this line and is returned at once. For example,
                        // 0-based 10..14 with 60-base lines gives Substring(10, 5).
                        sequence += line.Substring(startIndex % line.Length, (endIndex - startIndex + 1));
                        return sequence;
                    }
                }
                
                // Starting from the current index, we browse the file from left to right until we encounter the last needed character 
                while ((line = sr2.ReadLine()) != null && currentIndex <= endIndex)
                {
                    // A whole line is appended while it ends before endIndex. Otherwise only its
                    // first endIndex - currentIndex + 1 bases are taken and the sequence is
                    // returned.
                    if (currentIndex + line.Length <= endIndex)
                    {
                        sequence += line;
                        currentIndex += line.Length;
                    }
                    else
                    {
                        sequence += line.Substring(0, (endIndex - currentIndex + 1));
                        currentIndex = endIndex;
                        // We have finished browsing since the end point is in this current file
                        return sequence;
                    }
                }
            }

            // We have finished browsing a file and we still didn't finish since we haven't encountered converged towards endIndex..
            // We start browsing the next file now
            currentFileNumber++;
            // Chunks are numbered consecutively, so the range continues in <n+1>.fa. A missing
            // chunk throws FileNotFoundException.
            filePathRead = currentDirectory + "/" + chrName + "/" + currentFileNumber + ".fa";
            sr2 = new StreamReader(filePathRead); ;
        }

        return sequence;
    }

    /// <summary>
    /// Coroutine form of GiveSequence with the same chunk lookup. The range is stored in result
    /// instead of returned, and the method yields every 20 lines read. Setting currentIndex past
    /// endIndex stops both loops, and the next chunk is opened only while bases are still needed.
    /// </summary>
    public IEnumerator GiveSequenceV2(int chrNumber, int chrStartIndex, int chrEndIndex)
    {
        if (chrEndIndex < chrStartIndex)
        {
            throw new Exception("Error ! chrEndIndex must be higher than chrStartIndex.");
        }

        int startIndex = chrStartIndex - 1;
        int endIndex = chrEndIndex - 1;

        int lineLength;
        using (StreamReader sr = new StreamReader(currentDirectory + "/" + "chr" + chrNumber + ".fa"))
        {
            sr.ReadLine(); // metadata
            lineLength = sr.ReadLine().Length;
        }


        string sequence = "";
        int fileLineLength = 8000;

        string chrName = "chr" + chrNumber;

        int startFileNumber = startIndex / (fileLineLength * lineLength);
        int startLineNumber = (startIndex % (fileLineLength * lineLength)) / lineLength;

        int currentIndex = startIndex;
        int currentFileNumber = startFileNumber;

        string filePathRead = currentDirectory + "/" + chrName + "/" + currentFileNumber + ".fa";
        StreamReader sr2 = new StreamReader(filePathRead);

        Debug.Log("StartFileNumber: " + startFileNumber);
        Debug.Log("StartLineNumber: " + (startLineNumber + 1));
        int counter = 0;
        while (currentIndex <= endIndex)
        {
            // If we have to read more than one file for a sequence
            using (sr2)
            {
                string line = "";
                // If we are in the first file, we skip lines and characters so that we are right at the pivot (start of the range)
                if (currentIndex == startIndex)
                {
                    line = sr2.ReadLine();
                    for (int i = 0; i < startLineNumber; i++)
                    {
                        line = sr2.ReadLine();
                    }
                    // In cas that, shorten sequence length
                    // (This indicates a crossover within the first file and done before we reach a file transition)
                    // chrStartIndex % line.Length is the number of chracters to skip
                    // if (chrStartIndex % line.Length) + (chrEndIndex-chrStartIndex) >= line.Length
                    // This means that even if first line within startIndex and endIndex, the range still overflows
                    // For example, even if it's the first line of first file, endIndex = 116 and lineLength = 60
                    if (((startIndex % line.Length) + (endIndex - startIndex)) >= line.Length)
                    {
                        sequence += line.Substring(startIndex % line.Length);
                        currentIndex += line.Substring(startIndex % line.Length).Length;
                    }
                    else
                    {
                        sequence += line.Substring(startIndex % line.Length, (endIndex - startIndex + 1));
                        // endIndex + 1 makes the loop conditions false, so nothing further is
                        // appended after result is set.
                        currentIndex = endIndex + 1;
                        result = sequence;
                        
                    }
                }

                // Starting from the current index, we browse the file from left to right until we encounter the last needed character 
                while ((line = sr2.ReadLine()) != null && currentIndex <= endIndex)
                {
                    if (currentIndex + line.Length <= endIndex)
                    {
                        sequence += line;
                        currentIndex += line.Length;
                    }
                    else
                    {
                        sequence += line.Substring(0, (endIndex - currentIndex + 1));
                        currentIndex = endIndex +1;
                        // We have finished browsing since the end point is in this current file
                        result = sequence;
                        
                    }
                    // The yield sits inside the using block, so the chunk reader stays open across
                    // frames.
                    if (counter >= 20)
                    {
                        counter = 0;
                        yield return null;
                    }

                    counter++;
                }
            }

            // We have finished browsing a file and we still didn't finish since we haven't encountered converged towards endIndex..
            // We start browsing the next file now
            if (currentIndex <= endIndex)
            {
                currentFileNumber++;
                filePathRead = currentDirectory + "/" + chrName + "/" + currentFileNumber + ".fa";
                sr2 = new StreamReader(filePathRead); ;
            }
        }

        yield return null;
    }

    
}
