/*
 * Covers device identity strings, file transfer between host and camera, firmware upgrade, PTZ
 * control and calibration, UVC-style image values and the video fence. Transfers use two HID
 * paths: a control path for 64-byte command reports and a file path for 512-byte data reports. A
 * download first asks for the file size over the control path. It then runs a request task and a
 * receive task together until every 506-byte packet is on disk. An upgrade announces the size,
 * streams 510-byte packets while keeping a running byte sum, sends that sum and reads progress
 * reports until 100. Value getters go through GetUvcValuesAsync, and the video fence getters page
 * through list data, advancing by the number of records each reply holds.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Logging;
using UC.Model;
using UC.Model.Sytazo;

namespace IXRIRIX.Common.Sytazo;

public partial class SytazoCameraHidUtility
{
    /// <summary>
    /// 获取固件版本
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<string> GetVersionAsync(string hidPath)
    {
        // Trim() with no arguments removes whitespace but not NUL characters, so any zero padding
        // in the reply stays in the result.
        var result = (await HidControlRequestAsync<string>(
            hidPath, 0x20, 0x06, 0x20, 0x07,
            data => Encoding.ASCII.GetString(data.Span))).Trim();
        Logger.Info($"Isp fm ver: {result}");
        return result;
    }

    /// <summary>
    /// 获取杂项芯片UUID
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<string> GetUuidAsync(string hidPath)
    {
        var result = (await HidControlRequestAsync<string>(
            hidPath, 0x24, 0x28, 0x24, 0x29,
            data => Encoding.ASCII.GetString(data.Span))).Trim();
        Logger.Info($"Isp uuid: {result}");
        return result;
    }

    public static async Task<string> GetSerialNumberAsync(string hidPath)
    {
        // Returns the serial string from command pair 0x24/0x00, acknowledged with 0x24/0x01. Only
        // whitespace is trimmed.
        var result = (await HidControlRequestAsync<string>(
            hidPath, 0x24, 0x00, 0x24, 0x01,
            data => Encoding.ASCII.GetString(data.Span))).Trim();
        Logger.Info($"Isp sn: {result}");
        return result;
    }

    /// <summary>
    /// 获取OTA Key
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<string> GetOtaKeyAsync(string hidPath)
    {
        // Unlike the other string getters here, this trims both spaces and NUL characters, so zero
        // padding after the key is removed.
        var result = (await HidControlRequestAsync<string>(
            hidPath, 0x20, 0x0E, 0x20, 0x0F,
            data => Encoding.ASCII.GetString(data.Span))).Trim(' ', '\0');
        Logger.Info($"Isp ota key: {result}");
        return result;
    }

    /// <summary>
    /// 获取固件升级方式
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<string> GetUpgradeMethodAsync(string hidPath)
    {
        var result = (await HidControlRequestAsync<string>(
            hidPath, 0x20, 0x0C, 0x20, 0x0D,
            data => Encoding.ASCII.GetString(data.Span))).Trim();
        Logger.Info($"Isp upd method: {result}");
        return result;
    }

    /// <summary>
    /// 开始下载文件
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="deviceFileName"></param>
    /// <param name="usePacketIndex"></param>
    /// <returns>文件大小</returns>
    /// <exception cref="FileNotFoundException"></exception>
    /// <exception cref="Exception"></exception>
    /// <exception cref="IOException"></exception>
    private static async Task<int> StartDownloadFileAsync(string hidPath, string deviceFileName, bool usePacketIndex)
    {
        // The file name is sent as ASCII, so it must fit the 57-byte payload limit, and characters
        // outside ASCII become '?'. The reserved byte carries usePacketIndex as 1 or 0.
        var deviceFileNameBytes = Encoding.ASCII.GetBytes(deviceFileName);
        //size = 4byte
        var size = await HidControlRequestAsync<int>(
            hidPath, 0x26, 0x02, deviceFileNameBytes, Convert.ToByte(usePacketIndex), 0x26, 0x03, data =>
            {
                // The reply is exactly five bytes: a status, then the size as a big-endian 32-bit
                // integer. Status 0x01 is raised as a missing file and 0x02 as an unfinished
                // earlier download. The read loop wraps these, so callers receive them as the
                // inner exception of an IOException.
                if (data.Length != 5) throw new IOException("Get download file size ack data length failed");
                if (data.Span[0] == 0x01) throw new FileNotFoundException(deviceFileName);
                if (data.Span[0] == 0x02) throw new Exception($"The previous download task has not been completed yet");
                if (data.Span[0] != 0x00) throw new Exception($"Download file unknown error");
                // Example: a payload of 00 00 00 04 B0 gives 0x4B0, a size of 1200 bytes.
                return BinaryPrimitives.ReadInt32BigEndian(data.Span[1..]);
            });
        Logger.Info($"Get `{deviceFileName}` size: {size}");
        return size;
    }

    /// <summary>
    /// 分包方式下载文件
    /// </summary>
    /// <param name="ctrlHidPath"></param>
    /// <param name="fileHidPath"></param>
    /// <param name="deviceFileSize"></param>
    /// <param name="localFilePath"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    /// <exception cref="FileNotFoundException"></exception>
    /// <exception cref="TimeoutException"></exception>
    /// <exception cref="IOException"></exception>
    private static async Task DownloadFileUsePacketIndexAsync(string ctrlHidPath, string fileHidPath, int deviceFileSize, string localFilePath, IProgress<double> progress)
    {
        // The token is cancelled only when one of the two tasks faults. No overall deadline is
        // set, so the wait depends on the five-second re-requests and on the device answering.
        using var cts = new CancellationTokenSource();
        // Maps each packet index to its file offset, its length and a completion source that the
        // receive task completes once the packet is stored. The map is filled before either task
        // starts and is only read afterwards.
        var fileChunks = new Dictionary<int, (int CurrentOffset, int Length, TaskCompletionSource Tcs)>();
        // Holds the indexes still to be requested. Only the request task uses it, putting an index
        // back at the end when its packet is late.
        var packetQueue = new Queue<int>();
        //计算包
        var offset = 0;
        var pi = 0; //packetIndex
        while (offset < deviceFileSize)
        {
            var tcs = new TaskCompletionSource();
            // Each packet holds up to 506 data bytes. A 1200-byte file becomes packets 0, 1 and 2
            // at offsets 0, 506 and 1012, with lengths 506, 506 and 188. A zero-byte file gives no
            // packets, and both tasks end at once.
            var length = Math.Min(deviceFileSize - offset, HidFileDataIndexMaxSize);
            fileChunks[pi] = (offset, length, tcs);
            packetQueue.Enqueue(pi);
            pi++;
            offset += length;
        }
        Logger.Info($"Download file packet count: {fileChunks.Count}");

        //并行请求数据包
        //主要设计思想：请求任务、数据接收任务并行，请求任务依次请求数据，接收任务立刻保存数据。
        //通过队列控制请求任务，每5秒没接收到新的包，请求任务会重试
        try
        {
            // Reads data reports from the file path and writes each new packet at its planned
            // offset until every byte is stored.
            async Task taskReceive(CancellationToken token)
            {
                // The local file is created or truncated, then pre-sized, so packets can be
                // written at their offsets in any order.
                using var fileStream = new FileStream(localFilePath, FileMode.Create, FileAccess.Write);
                fileStream.SetLength(deviceFileSize);
                // The file path is opened read-only with its own 512-byte buffer. Reports on it
                // are the only source of file data.
                using var hidStream = new FileStream(fileHidPath, FileMode.Open, FileAccess.Read, FileShare.Read, HidFileBufferSize, true);
                var bytesWritten = 0;
                var buffer = new byte[HidFileBufferSize].AsMemory();
                // The loop ends when the written byte count reaches the file size. Duplicates are
                // skipped below, so the count only covers distinct packets.
                while (bytesWritten < deviceFileSize)
                {
                    buffer.Span.Clear();
                    var bytesRead = await hidStream.ReadAsync(buffer, token);
                    // Every report must be a full 512 bytes. A short read faults this task with
                    // IOException, which ends the download.
                    if (bytesRead != HidFileBufferSize) throw new IOException($"Hid file failed, {fileHidPath}");
                    // Bytes 2 to 5 carry the packet index in big-endian order, and data starts at
                    // byte 6, which matches the 506-byte packet size.
                    var pi = BinaryPrimitives.ReadInt32BigEndian(buffer.Span.Slice(2, 4));
                    Logger.Debug($"Read: {HexUtility.ToHexString(buffer.Span[0..6])}, pi: {pi}");
                    // Reports whose first two bytes are not 0xBB 0x04 are ignored and the next one
                    // is read.
                    if (buffer.Span[0] == 0xBB && buffer.Span[1] == 0x04)
                    {
                        // An index outside the map throws KeyNotFoundException. A packet that
                        // arrives twice is written and counted only once.
                        var (dataOffset, dataLength, tcs) = fileChunks[pi];
                        if (tcs.Task.IsCompleted) continue;
                        fileStream.Seek(dataOffset, SeekOrigin.Begin);
                        // Only the packet's planned length is taken, so trailing bytes in the
                        // final, shorter packet are not written.
                        await fileStream.WriteAsync(buffer.Slice(6, dataLength), token);
                        // Completing the source releases the request task if it is waiting on this
                        // packet. It also marks the index, so a later request for it is skipped.
                        tcs.SetResult();
                        bytesWritten += dataLength;
                        Logger.Debug($"Read: {bytesRead}, available: {dataLength}, written: {bytesWritten}, size: {deviceFileSize}");
                        // Progress is the fraction of bytes written: 1012 of 1200 gives about
                        // 0.84.
                        progress.Report((double)bytesWritten / deviceFileSize);
                    }
                }
                Logger.Info($"Receive file completed");
            }
            // Sends one packet request at a time on the control path and puts back any packet not
            // stored within five seconds.
            async Task taskRequest(CancellationToken token)
            {
                // The control path is opened once for the whole download. Acknowledgements on it
                // are never read.
                using var fileStream = new FileStream(ctrlHidPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, HidCtrlBufferSize, true);
                var buffer = new byte[HidCtrlBufferSize].AsMemory();
                buffer.Span.Clear();
                // The frame is built directly instead of through HidControlRequestAsync, so no
                // acknowledgement is awaited. Its command pair is 0x26/0x12, with a four-byte
                // payload that will hold the packet index.
                buffer.Span[0] = 0xAA;
                buffer.Span[1] = 0xBB;
                buffer.Span[2] = 0xCC;
                buffer.Span[3] = 0x26; //Cmd
                buffer.Span[4] = 0x12; //SubCmd
                buffer.Span[5] = 0x04; //Size
                buffer.Span[6] = 0x00; //Reserved
                // The loop ends when the queue is empty. That happens only after every packet has
                // completed, because late packets are put back.
                while (packetQueue.TryDequeue(out var packetIndex))
                {
                    var tcs = fileChunks[packetIndex].Tcs;
                    // A packet that arrived after it was re-queued is skipped without a new
                    // request.
                    if (!tcs.Task.IsCompleted)
                    {
                        // The index goes into bytes 7 to 10 in big-endian order.
                        BinaryPrimitives.WriteInt32BigEndian(buffer.Span[7..], packetIndex);
                        //crc
                        buffer.Span[^1] = 0;
                        // The buffer is reused, so the checksum byte is zeroed before summing.
                        // Otherwise each packet's sum would be added onto the previous one.
                        for (int i = 0; i < buffer.Length - 1; i++)
                            buffer.Span[^1] += buffer.Span[i];
                        await fileStream.WriteAsync(buffer, token);
                        // Waits up to five seconds for the receive task to store this packet. On
                        // timeout the index goes to the back of the queue and the next index is
                        // requested.
                        var delayTask = Task.Delay(5000, token);
                        if (await Task.WhenAny(tcs.Task, delayTask) != tcs.Task)
                            packetQueue.Enqueue(packetIndex);
                    }
                }
                Logger.Info($"Request file completed");
            }

            // Both tasks start before either is awaited, so requesting and receiving overlap.
            var runTaskReceive = taskReceive(cts.Token);
            var runTaskRequest = taskRequest(cts.Token);
            // Either task may finish first. The request task ends once it sees the last packet
            // stored, and the receive task ends after writing it.
            var completedTask = await Task.WhenAny(runTaskReceive, runTaskRequest);
            if (completedTask.IsFaulted)
            {
                // If the first task faulted, its exception is marked observed and the shared token
                // is cancelled, so the other task stops at its next cancellable await. What the
                // caller then sees comes from awaiting that other task.
                completedTask.Exception?.Handle(e => true);
                cts.Cancel();
            }
            // Awaiting the remaining task passes on its result. An OperationCanceledException from
            // it becomes the TimeoutException below.
            await (completedTask == runTaskReceive ? runTaskRequest : runTaskReceive);
            Logger.Info($"Download file completed, file: {localFilePath} ({deviceFileSize} bytes)");
        }
        catch (OperationCanceledException)
        {
            throw new TimeoutException($"Download file `{localFilePath}` timeout");
        }
    }

    /// <summary>
    /// 下载文件
    /// </summary>
    /// <param name="ctrlHidPath"></param>
    /// <param name="fileHidPath"></param>
    /// <param name="deviceFileName"></param>
    /// <param name="filePath"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    /// <exception cref="FileNotFoundException"></exception>
    /// <exception cref="TimeoutException"></exception>
    /// <exception cref="IOException"></exception>
    public static async Task DownloadFileAsync(string ctrlHidPath, string fileHidPath, string deviceFileName, string filePath, IProgress<double> progress)
    {
        // The size request goes over the control path with packet-index mode on. If it fails, the
        // download ends before any local file is created. 0.1 is reported once the size is known.
        var fileSize = await StartDownloadFileAsync(ctrlHidPath, deviceFileName, true);
        progress.Report(0.1);
        // Maps the transfer's 0 to 1 range onto 0.1 to 1.0, so halfway, 0.5, is reported as 0.55.
        // Progress<T> raises its callback through the captured synchronization context or the
        // thread pool, so reports can arrive after this method returns.
        var newProgress = new Progress<double>(p => progress.Report(p * 0.9 + 0.1));
        await DownloadFileUsePacketIndexAsync(ctrlHidPath, fileHidPath, fileSize, filePath, newProgress);
    }

    /// <summary>
    /// 获取日志文件名
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    private static async Task<string> GetLogReportAsync(string hidPath)
    {
        // Only NUL characters are trimmed: zero padding after the name is removed, but surrounding
        // spaces are kept.
        var result = (await HidControlRequestAsync<string>(
            hidPath, 0x20, 0x48, 0x20, 0x49,
            data => Encoding.ASCII.GetString(data.Span))).Trim('\0');
        Logger.Info($"Isp log name: {result}");
        return result;
    }

    /// <summary>
    /// 下载日志
    /// </summary>
    /// <param name="ctrlHidPath"></param>
    /// <param name="fileHidPath"></param>
    /// <param name="logPath"></param>
    /// <param name="progress"></param>
    /// <param name="maxRetries">默认1：最大尝试次数</param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException">当所有重试都失败时抛出</exception>
    public static async Task ExportLogAsync(string ctrlHidPath, string fileHidPath, string logPath, IProgress<double>? progress = null, int maxRetries = 1)
    {
        // The name is fetched once, outside the retry loop, so a failure here is not retried.
        var logName = await GetLogReportAsync(ctrlHidPath);
        Logger.Info($"Get log name: {logName}");

        // Knowing the log name counts as the first tenth of progress.
        progress?.Report(0.1);

        Exception? lastException = null;
        // Splits the 0.1 to 1.0 range evenly: with maxRetries 3 each attempt owns 0.3, so attempt
        // index 1 covers 0.4 to 0.7. With maxRetries of zero or less no attempt runs, and the
        // final exception is thrown with no inner exception.
        var progressPerAttempt = 0.9 / maxRetries;

        for (int attempt = 0; attempt < maxRetries; attempt++)
        {
            try
            {
                // Every attempt after the first resets progress to the start of its own range,
                // then waits two seconds.
                if (attempt > 0)
                {
                    Logger.Info($"Waiting {2000}ms before retry attempt {attempt + 1}/{maxRetries}...");
                    var retryDelayProgress = 0.1 + progressPerAttempt * attempt;
                    progress?.Report(retryDelayProgress);

                    await Task.Delay(2000);
                }

                Logger.Info($"Attempting to download log (attempt {attempt + 1}/{maxRetries})...");

                // 调整进度回调到当前尝试的进度范围
                var attemptBaseProgress = 0.1 + progressPerAttempt * attempt;
                var attemptEndProgress = 0.1 + progressPerAttempt * (attempt + 1);
                var newProgress = new Progress<double>(p =>
                {
                    // This combines with DownloadFileAsync's own mapping. With one attempt, an
                    // inner 0.55 becomes 0.1 + 0.55 × 0.9 = 0.595.
                    var adjustedProgress = attemptBaseProgress + p * (attemptEndProgress - attemptBaseProgress);
                    progress?.Report(adjustedProgress);
                });

                // 尝试下载
                await DownloadFileAsync(ctrlHidPath, fileHidPath, logName, logPath, newProgress);

                // 下载成功
                progress?.Report(1.0);
                // Success reports 1.0 and returns at once, so any remaining attempts are not used.
                Logger.Info($"Log download succeeded on attempt {attempt + 1}");
                return;
            }
            catch (Exception ex)
            {
                // Every exception is caught and retried, including timeouts and a missing file.
                // Only the last one is kept, as the inner exception of the final error.
                lastException = ex;

                if (attempt < maxRetries - 1)
                    Logger.Warn($"Download attempt {attempt + 1} failed: {ex.Message}. Will retry...");
                else
                    Logger.Error($"Download attempt {attempt + 1} failed: {ex.Message}. No more retries.");
            }
        }

        Logger.Error($"Failed to download log after {maxRetries} attempts");
        throw new InvalidOperationException(
            $"Failed to download log '{logName}' after {maxRetries} attempts. " +
            $"The log file may not be ready yet or does not exist.",
            lastException);
    }

    /// <summary>
    /// 启动升级
    /// </summary>
    /// <param name="hidStream"></param>
    /// <param name="updFileSize"></param>
    /// <returns></returns>
    private static async Task StartUpgradeAsync(Stream hidStream, uint updFileSize)
    {
        // size = 4 byte
        var sizeBuffer = new byte[4];
        // The upgrade size is sent as a four-byte big-endian unsigned integer, so 1200 becomes 00
        // 00 04 B0. The device must answer 0x22/0x01 with a single 0x00.
        BinaryPrimitives.WriteUInt32BigEndian(sizeBuffer, updFileSize);
        // Uses the stream overload, so the control stream opened by UpgradeFirmwareAsync stays
        // open for the steps that follow.
        await HidControlRequestAsync(hidStream, 0x22, 0x00, sizeBuffer, 0x00, 0x22, 0x01, data =>
        {
            if (data.Length != 1) throw new IOException("Start upgrade ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Start upgrade failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 完成传输并获取升级进度
    /// </summary>
    /// <param name="hidStream"></param>
    /// <param name="checkSum"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    private static async Task CompleteUploadAndGetUpgradeProgressAsync(Stream hidStream, byte checkSum, IProgress<double> progress)
    {
        try
        {
            // The frame is built here so that several different reports can be read after one
            // write. It carries command 0x22/0x02 with one payload byte, the upload checksum, and
            // its last byte sums bytes 0 to 62 like the shared request method.
            var buffer = new byte[HidCtrlBufferSize].AsMemory();
            buffer.Span.Clear();

            buffer.Span[0] = 0xAA;
            buffer.Span[1] = 0xBB;
            buffer.Span[2] = 0xCC;
            buffer.Span[3] = 0x22;   //Cmd
            buffer.Span[4] = 0x02;   //SubCmd
            buffer.Span[5] = 0x01;   //Size
#pragma warning disable format
            buffer.Span[7] = checkSum;   //Data
#pragma warning restore format
                                        //crc
            for (int i = 0; i < buffer.Length - 1; i++)
                buffer.Span[^1] += buffer.Span[i];

            Logger.Info($"Hid req: {HexUtility.ToHexString(buffer.Span)}");
            // The three-second token bounds only the write. Each read below has its own 60-second
            // token, so the device may take up to a minute between reports.
            using var writeCts = new CancellationTokenSource(3000);
            {
                await hidStream.WriteAsync(buffer, writeCts.Token);
                // 持续发送直到升级成功
                var upgradeCompleted = false;
                // The loop ends only when a progress report carries exactly 100, or when an
                // exception is thrown.
                while (!upgradeCompleted)
                {
                    using var readCts = new CancellationTokenSource(60000);
                    buffer.Span.Clear();
                    var bytesRead = await hidStream.ReadAsync(buffer, readCts.Token);
                    Logger.Info($"Hid get: {HexUtility.ToHexString(buffer.Span)}");
                    // Every report must be a full 64 bytes with the standard three-byte header. A
                    // mismatch ends the wait with IOException.
                    if (bytesRead != HidCtrlBufferSize) throw new IOException($"Hid read failed, {hidStream}");
                    if (buffer.Span[0] != 0xAA || buffer.Span[1] != 0xBB || buffer.Span[2] != 0xCC)
                        throw new IOException("Hid read header failed");
                    // A 0x22/0x04 report carries the percentage in byte 7, read as signed, so
                    // bytes 0x80 and above become negative failure codes. For example, 0x2D is 45
                    // and is reported as 0.45, which UpgradeFirmwareAsync shows as 0.89.
                    if (buffer.Span[3] == 0x22 && buffer.Span[4] == 0x04)
                    {
                        var ack = (sbyte)buffer.Span[7];
                        Logger.Debug($"Progess: {ack}");
                        if (ack < 0) throw new IOException($"Get upgrade progress failed: 0x{ack:X2}");
                        progress.Report((double)ack / 100);
                        if (ack == 100)
                            upgradeCompleted = true;
                    }
                    else if (buffer.Span[3] == 0x22 && buffer.Span[4] == 0x03)
                    {
                        // A 0x22/0x03 report answers the checksum, and status 0x00 means keep
                        // waiting for progress. Reports with any other command pair are ignored.
                        if (buffer.Span[7] != 0x00) throw new IOException($"Complete upload failed: 0x{buffer.Span[7]:X2}");
                    }
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation of the write or of any read becomes TimeoutException. IOExceptions
            // raised above pass through unchanged.
            throw new TimeoutException("Hid timeout");
        }
    }

    /// <summary>
    /// 上传升级包
    /// </summary>
    /// <param name="hidStream"></param>
    /// <param name="filePath"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    private static async Task<byte> UploadUpgradeDataAsync(Stream hidStream, string filePath, IProgress<double> progress)
    {
        try
        {
            // The checksum is the low eight bits of the sum of every file byte sent. It is later
            // passed to CompleteUploadAndGetUpgradeProgressAsync.
            byte checkSum = 0x00;
            using var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            // Each report is 512 bytes: 0xBB, 0x00, then up to 510 file bytes. No packet index is
            // carried, so the order on the stream is the file order.
            var buffer = new byte[HidFileBufferSize].AsMemory();
            var offset = 0L;
            var size = fileStream.Length;
            var raming = size;
            // A 1200-byte file becomes reports of 510, 510 and 180 bytes, with progress 0.425,
            // 0.85 and 1.0. An empty file sends nothing and yields checksum 0.
            while (raming > 0)
            {
                // Clearing the buffer zero-pads the final, shorter report.
                buffer.Span.Clear();
#pragma warning disable format
                buffer.Span[0] = 0xBB;
                buffer.Span[1] = 0x00;    //Skip
#pragma warning restore format
                // A fresh five-second token covers reading the next chunk from disk, writing the
                // report and flushing it.
                using var themeCts = new CancellationTokenSource(5000);
                var available = await fileStream.ReadAsync(buffer.Slice(2), themeCts.Token);
                await hidStream.WriteAsync(buffer, themeCts.Token);  //time: 20ms
                await hidStream.FlushAsync(themeCts.Token);
                Logger.Debug($"Write offset: {offset}, available: {available}, raming: {raming}, size: {size}");
                // The counters advance by the bytes actually read, not by the 512-byte report
                // size, so the last report moves them only by its real data.
                raming -= available;
                offset += available;
                //crc
                for (int i = 2; i < available + 2; i++)
                    checkSum += buffer.Span[i];
                progress?.Report((double)offset / size);
            }
            Logger.Info($"Upload upgrade data success, checksum: {checkSum}");
            return checkSum;
        }
        catch (OperationCanceledException)
        {
            throw new TimeoutException("Hid timeout");
        }
    }

    /// <summary>
    /// 固件升级
    /// </summary>
    /// <param name="ctrlHidPath"></param>
    /// <param name="fileHidPath"></param>
    /// <param name="updFilePath"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static async Task UpgradeFirmwareAsync(string ctrlHidPath, string fileHidPath, string updFilePath, IProgress<double> progress)
    {
        // These checks run before any device is opened: the file must exist, and its length must
        // fit the four-byte size field.
        if (!File.Exists(updFilePath)) throw new FileNotFoundException("Upgrade file not found", updFilePath);
        var fileLength = new FileInfo(updFilePath).Length;
        if (fileLength > uint.MaxValue) throw new ArgumentOutOfRangeException(nameof(updFilePath), fileLength, "Upgrade file fize too large");

        // Both paths stay open for the whole upgrade. The file path is opened write-only with no
        // sharing, so other opens of it fail until the upgrade ends.
        using var ctrlHidStream = new FileStream(ctrlHidPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, HidCtrlBufferSize, true);
        using var fileHidStream = new FileStream(fileHidPath, FileMode.Open, FileAccess.Write, FileShare.None, HidFileBufferSize, true);
        Logger.Info("Start upgrade");
        // The order is fixed: announce the size, stream the data, then send the checksum and wait
        // for progress. Each step throws on failure, so a later step runs only after the earlier
        // ones succeeded.
        await StartUpgradeAsync(ctrlHidStream, (uint)fileLength);
        Logger.Info("Start upgrade success, begin to upload file");
        progress?.Report(0.01);
        // Upload progress fills 0.01 to 0.80, and the device's own progress fills 0.80 to 1.0.
        // Half the upload is reported as 0.405.
        var uploadProgress = new Progress<double>(p => progress?.Report(p * 0.79 + 0.01));
        var checkSum = await UploadUpgradeDataAsync(fileHidStream, updFilePath, uploadProgress);
        Logger.Info($"Upload upgrade data success, checksum: {checkSum}, begin to notify complete and get progress");
        var getProgress = new Progress<double>(p => progress?.Report(p * 0.2 + 0.8));
        await CompleteUploadAndGetUpgradeProgressAsync(ctrlHidStream, checkSum, getProgress);
        Logger.Info("Upgrade success");
    }

    /// <summary>
    /// 启用/禁用 PTZ
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="enable"></param>
    /// <returns></returns>
    public static async Task EnablePtzAsync(string hidPath, bool enable)
    {
        // Convert.ToByte turns true into 1 and false into 0.
        var buffer = new byte[] { Convert.ToByte(enable) };
        await HidControlRequestAsync(hidPath, 0x20, 0x94, buffer, 0x20, 0x95, data =>
        {
            if (data.Length != 1) throw new IOException("Enable ptz ack data length failed");
            // 0xF0 and 0xF1 become NotSupportedException, and 0x00 is success. The default branch
            // words its message one way for 0xF2 to 0xFF and another for 0x01 to 0xEF. All of
            // these reach the caller inside an IOException.
            switch (data.Span[0])
            {
                case 0xF0:
                    throw new NotSupportedException("PTZ not supported"); //PTZ功能不支持
                case 0xF1:
                    throw new NotSupportedException("PTZ value invalid"); //输入参数非法
                case 0x00:
                    return; //success
                default:
                    throw new Exception($"PTZ state {(data.Span[0] > 0xF0 && data.Span[0] <= 0xFF ? $"unknown value: 0x{data.Span[0]:x2}" : $"value not defind: 0x{data.Span[0]:X2}")}");
            }
        });
    }

    /// <summary>
    /// PTZ 功能是否启用
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<bool> IsPtzEnabledAsync(string hidPath)
    {
        return await HidControlRequestAsync(hidPath, 0x20, 0x92, 0x20, 0x93, data =>
        {
            if (data.Length != 1) throw new IOException("Get ptz state ack data length failed");
            switch (data.Span[0])
            {
                case 0xF0:
                    throw new NotSupportedException("PTZ not supported"); //PTZ功能不支持
                case 0xF1:
                    throw new NotSupportedException("PTZ value invalid"); //输入参数非法
                default:
                    // 0xF0 and 0xF1 are handled above, so this range check catches 0xF2 to 0xFF.
                    // Any other byte is a state, with 0x01 meaning enabled.
                    if (data.Span[0] > 0xF0 && data.Span[0] <= 0xFF) throw new Exception($"PTZ state unknown value: 0x{data.Span[0]:x2}");
                    return data.Span[0] == 0x01;
            }
        });
    }

    /// <summary>
    /// PTZ 功能是否支持
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<bool> IsPtzSupportedAsync(string hidPath)
    {
        return await HidControlRequestAsync(hidPath, 0x20, 0x90, 0x20, 0x91, data =>
        {
            if (data.Length != 1) throw new IOException("Get ptz supported ack data length failed");
            // Any byte other than 0x01, including error codes, reads as unsupported.
            return data.Span[0] == 0x01;
        });
    }

    /// <summary>
    /// 设置预置位
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="preset"></param>
    /// <returns></returns>
    public static async Task SetPresetPositionAsync(string hidPath, byte preset)
    {
        // No filter is given, so only the reply's header and command pair are checked. The same
        // holds for InvokePresetPositionAsync.
        await HidControlRequestAsync(hidPath, 0x20, 0x9C, new byte[] { preset }, 0x20, 0x9D);
    }

    /// <summary>
    /// 删除预置位
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="preset"></param>
    /// <returns></returns>
    public static async Task DeletePresetPositionAsync(string hidPath, byte preset)
    {
        // Unlike setting or invoking a preset, deletion requires a one-byte 0x00 status.
        await HidControlRequestAsync(hidPath, 0x31, 0x26, new byte[] { preset }, 0x31, 0x27, data =>
        {
            if (data.Length != 1) throw new IOException("Delete preset position ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Delete preset position failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 调用预置位
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="preset"></param>
    /// <returns></returns>
    public static async Task InvokePresetPositionAsync(string hidPath, byte preset)
    {
        var buffer = new Memory<byte>([preset]);
        await HidControlRequestAsync(hidPath, 0x20, 0x9E, buffer, 0x20, 0x9F);
    }

    /// <summary>
    /// PTZ进入校准模式
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task EnterPtzCalibrationModeAsync(string hidPath)
    {
        // No payload is sent. The device must answer 0x31/0xE7 with a single 0x00.
        await HidControlRequestAsync(hidPath, 0x31, 0xE6, 0x31, 0xE7, data =>
        {
            if (data.Length != 1) throw new IOException("Enable ptz calibration ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Enable ptz calibration failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// PTZ退出校准模式
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="discardChanges">true: 取消变更, false: 保存设置</param>
    /// <returns></returns>
    public static async Task ExitPtzCalibrationModeAsync(string hidPath, bool discardChanges)
    {
        var buffer = new Memory<byte>([(byte)(discardChanges ? 0x01 : 0x00)]);
        await HidControlRequestAsync(hidPath, 0x31, 0xE0, buffer, 0x31, 0xE1, data =>
        {
            if (data.Length != 1) throw new IOException("Exit ptz calibration ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Exit ptz calibration failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 回退到设备缺省固件参数
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task ResetPtzCalibrationParametersAsync(string hidPath)
    {
        await HidControlRequestAsync(hidPath, 0x31, 0xE2, 0x31, 0xE3, data =>
        {
            if (data.Length != 1) throw new IOException("Reset ptz calibration ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Reset ptz calibration failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 调整 Ptz 校准位置
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="moveMode"></param>
    /// <returns></returns>
    public static async Task<bool> AdjustPtzCalibrationPositionAsync(string hidPath, CalibrationMoveMode moveMode)
    {
        var buffer = new Memory<byte>([(byte)moveMode]);
        return await HidControlRequestAsync(hidPath, 0x31, 0xE4, buffer, 0x31, 0xE5, data =>
        {
            if (data.Length != 1) throw new IOException("Adjust ptz calibration position ack data length failed");
            // Status 0x01 is not an error here. Only bytes other than 0x00 and 0x01 throw.
            if (data.Span[0] == 0x01) return true; //已达到边界
            if (data.Span[0] != 0x00) throw new IOException($"Adjust ptz calibration position failed: 0x{data.Span[0]:X2}");
            return false; //未达到边界
        });
    }

    /// <summary>
    /// 获取焦距属性
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static async Task<UvcValues> GetZoomValuesAsync(string hidPath, UvcValueFlags flags)
    {
        // Zoom values use the three-byte reply format, so each value is a signed 16-bit number
        // widened to int.
        return await GetUvcValuesAsync(hidPath, flags, new UvcValueCommand(0x29, 0x18, 0x29, 0x19, 3, "zoom values"));
    }

    /// <summary>
    /// 设置焦距
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static async Task<bool> SetZoomValueAsync(string hidPath, short value)
    {
        // BitConverter writes the value in the host's byte order, two bytes for a short. On a
        // little-endian host, 300 becomes 2C 01.
        var buffer = BitConverter.GetBytes(value);
        return await HidControlRequestAsync(hidPath, 0x29, 0x1A, buffer, 0x29, 0x1B, data =>
        {
            if (data.Length != 1) throw new IOException("Set zoom value ack data length failed");
            if (data.Span[0] == 0x01) return true;  //全光段
            if (data.Span[0] != 0x00) throw new IOException($"Set zoom value failed: 0x{data.Span[0]:X2}");
            return false;   //非全光段
        });
    }

    /// <summary>
    /// 获取平移属性
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static async Task<UvcValues> GetPanValuesAsync(string hidPath, UvcValueFlags flags)
    {
        return await GetUvcValuesAsync(hidPath, flags, new UvcValueCommand(0x29, 0x1C, 0x29, 0x1D, 3, "pan values"));
    }

    /// <summary>
    /// 设置平移值
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static async Task<bool> SetPanValueAsync(string hidPath, int value)
    {
        // An int gives a four-byte payload in host byte order, unlike the two-byte zoom value. The
        // tilt setter below works the same way.
        var buffer = BitConverter.GetBytes(value);
        return await HidControlRequestAsync(hidPath, 0x29, 0x1E, buffer, 0x29, 0x1F, data =>
        {
            if (data.Length != 1) throw new IOException("Set pan value ack data length failed");
            if (data.Span[0] == 0x01) return true;  //全光段
            if (data.Span[0] != 0x00) throw new IOException($"Set pan value failed: 0x{data.Span[0]:X2}");
            return false;   //非全光段
        });
    }

    /// <summary>
    /// 获取倾斜属性
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static async Task<UvcValues> GetTiltValuesAsync(string hidPath, UvcValueFlags flags)
    {
        return await GetUvcValuesAsync(hidPath, flags, new UvcValueCommand(0x29, 0x20, 0x29, 0x21, 3, "tilt values"));
    }

    /// <summary>
    /// 设置倾斜值
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static async Task<bool> SetTiltValueAsync(string hidPath, int value)
    {
        var buffer = BitConverter.GetBytes(value);
        return await HidControlRequestAsync(hidPath, 0x29, 0x22, buffer, 0x29, 0x23, data =>
        {
            if (data.Length != 1) throw new IOException("Set tilt value ack data length failed");
            if (data.Span[0] == 0x01) return true;  //全光段
            if (data.Span[0] != 0x00) throw new IOException($"Set tilt value failed: 0x{data.Span[0]:X2}");
            return false;   //非全光段
        });
    }

    /// <summary>
    /// 设置白平衡值
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static async Task SetWhiteBalanceValueAsync(string hidPath, short value)
    {
        // The byte array converts implicitly to Memory<byte>, so the short goes out as two bytes
        // in host order.
        Memory<byte> buffer = BitConverter.GetBytes(value);
        await HidControlRequestAsync(hidPath, 0x29, 0x16, buffer, 0x29, 0x17, data =>
        {
            if (data.Length != 1) throw new IOException("Set white balance ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set white balance failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 获取白平衡属性
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static async Task<UvcValues> GetWhiteBalanceValueAsync(string hidPath, UvcValueFlags flags)
    {
        return await GetUvcValuesAsync(hidPath, flags, new UvcValueCommand(0x29, 0x14, 0x29, 0x15, 3, "white balance"));
    }

    /// <summary>
    /// 设置亮度值
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static async Task SetBrightnessValueAsync(string hidPath, short value)
    {
        Memory<byte> buffer = BitConverter.GetBytes(value);
        await HidControlRequestAsync(hidPath, 0x29, 0x02, buffer, 0x29, 0x03, data =>
        {
            if (data.Length != 1) throw new IOException("Set brightness ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set brightness failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 获取亮度属性
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static async Task<UvcValues> GetBrightnessValueAsync(string hidPath, UvcValueFlags flags)
    {
        // The brightness, contrast, hue, saturation, sharpness and white balance getters all use
        // the three-byte format, so each value is a 16-bit signed number. The flags choose which
        // of the five values are fetched.
        return await GetUvcValuesAsync(hidPath, flags, new UvcValueCommand(0x29, 0x00, 0x29, 0x01, 3, "brightness"));
    }

    /// <summary>
    /// 设置对比度值
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static async Task SetContrastValueAsync(string hidPath, short value)
    {
        Memory<byte> buffer = BitConverter.GetBytes(value);
        await HidControlRequestAsync(hidPath, 0x29, 0x06, buffer, 0x29, 0x07, data =>
        {
            if (data.Length != 1) throw new IOException("Set contrast ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set contrast failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 获取对比度属性
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static async Task<UvcValues> GetContrastValueAsync(string hidPath, UvcValueFlags flags)
    {
        return await GetUvcValuesAsync(hidPath, flags, new UvcValueCommand(0x29, 0x04, 0x29, 0x05, 3, "contrast"));
    }

    /// <summary>
    /// 设置色调值
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static async Task SetHueValueAsync(string hidPath, short value)
    {
        Memory<byte> buffer = BitConverter.GetBytes(value);
        await HidControlRequestAsync(hidPath, 0x29, 0x0A, buffer, 0x29, 0x0B, data =>
        {
            if (data.Length != 1) throw new IOException("Set hue ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set hue failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 获取色调属性
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static async Task<UvcValues> GetHueValueAsync(string hidPath, UvcValueFlags flags)
    {
        return await GetUvcValuesAsync(hidPath, flags, new UvcValueCommand(0x29, 0x08, 0x29, 0x09, 3, "hue"));
    }

    /// <summary>
    /// 设置饱和度值
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static async Task SetSaturationValueAsync(string hidPath, short value)
    {
        Memory<byte> buffer = BitConverter.GetBytes(value);
        await HidControlRequestAsync(hidPath, 0x29, 0x0E, buffer, 0x29, 0x0F, data =>
        {
            if (data.Length != 1) throw new IOException("Set saturation ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set saturation failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 获取饱和度属性
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static async Task<UvcValues> GetSaturationValueAsync(string hidPath, UvcValueFlags flags)
    {
        return await GetUvcValuesAsync(hidPath, flags, new UvcValueCommand(0x29, 0x0C, 0x29, 0x0D, 3, "saturation"));
    }

    /// <summary>
    /// 设置锐度值
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static async Task SetSharpnessValueAsync(string hidPath, short value)
    {
        Memory<byte> buffer = BitConverter.GetBytes(value);
        await HidControlRequestAsync(hidPath, 0x29, 0x12, buffer, 0x29, 0x13, data =>
        {
            if (data.Length != 1) throw new IOException("Set saturation ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set saturation failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 获取锐度属性
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static async Task<UvcValues> GetSharpnessValueAsync(string hidPath, UvcValueFlags flags)
    {
        return await GetUvcValuesAsync(hidPath, flags, new UvcValueCommand(0x29, 0x10, 0x29, 0x11, 3, "sharpness"));
    }

    /// <summary>
    /// 设置白平衡模式
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="mode"></param>
    /// <returns></returns>
    public static async Task SetAutoWhiteBalanceModeAsync(string hidPath, SytazoAutoWhiteBalanceMode mode)
    {
        var buffer = new byte[] { (byte)mode, 0 }; // [mode, reserved]
        await HidControlRequestAsync(hidPath, 0x29, 0x2E, buffer, 0x29, 0x2F, data =>
        {
            if (data.Length != 1) throw new IOException("Set auto white balance mode ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set auto white balance mode failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 获取白平衡属性
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static async Task<UvcValues> GetAutoWhiteBalanceValuesAsync(string hidPath, UvcValueFlags flags)
    {
        return await GetUvcValuesAsync(hidPath, flags, new UvcValueCommand(0x29, 0x2C, 0x29, 0x2D, 3, "auto white balance"));
    }

    /// <summary>
    /// 设置曝光模式
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="mode"></param>
    /// <returns></returns>
    public static async Task SetAutoExposureModeAsync(string hidPath, SytazoAutoExposureMode mode)
    {
        var buffer = new byte[] { (byte)mode, 0 }; // [mode, reserved]
        await HidControlRequestAsync(hidPath, 0x29, 0x3E, buffer, 0x29, 0x3F, data =>
        {
            if (data.Length != 1) throw new IOException("Set auto exposure mode ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set auto exposure mode failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 获取曝光模式
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static async Task<UvcValues> GetAutoExposureValuesAsync(string hidPath, UvcValueFlags flags)
    {
        return await GetUvcValuesAsync(hidPath, flags, new UvcValueCommand(0x29, 0x3C, 0x29, 0x3D, 3, "auto exposure mode"));
    }

    /// <summary>
    /// 设置AE曝光补偿
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static async Task SetAutoExposureCompensationAsync(string hidPath, int value)
    {
        // Accepts -10 to 10 and shifts the value by 10, so the device receives 0 to 20 as a
        // four-byte integer. For example, -3 is sent as 7, which is 07 00 00 00 on a little-endian
        // host.
        if (value < -10 || value > 10)
            throw new ArgumentOutOfRangeException(nameof(value), value, "Auto exposure compensation value out of range");
        value += 10;
        var buffer = BitConverter.GetBytes(value);
        await HidControlRequestAsync(hidPath, 0x29, 0x4A, buffer, 0x29, 0x4B, data =>
        {
            if (data.Length != 1) throw new IOException("Set auto exposure compensation ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set auto exposure compensation failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 获取AE曝光补偿
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static async Task<UvcValues> GetAutoExposureCompensationAsync(string hidPath, UvcValueFlags flags)
    {
        // Uses the five-byte reply format, so values are 32-bit. Subtracting 10 from each
        // requested value reverses the setter's shift, turning a device 7 back into -3. Fields
        // whose flags were not requested are left as they were.
        var values = await GetUvcValuesAsync(hidPath, flags, new UvcValueCommand(0x29, 0x48, 0x29, 0x49, 5, "auto exposure compensation"));
        if (flags.HasFlag(UvcValueFlags.CurrentValue)) values.CurrentValue -= 10;
        if (flags.HasFlag(UvcValueFlags.MinValue)) values.MinValue -= 10;
        if (flags.HasFlag(UvcValueFlags.MaxValue)) values.MaxValue -= 10;
        // Step is an increment, so the -10 shift is not applied to it.
        if (flags.HasFlag(UvcValueFlags.DefaultValue)) values.DefaultValue -= 10;
        return values;
    }

    /// <summary>
    /// 设置AE曝光限制
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static async Task SetAutoExposureLimitationAsync(string hidPath, byte value)
    {
        // The value goes into the first of four payload bytes, and the rest are zero.
        var buffer = new byte[] { value, 0x00, 0x00, 0x00 };
        await HidControlRequestAsync(hidPath, 0x29, 0x4E, buffer, 0x29, 0x4F, data =>
        {
            if (data.Length != 1) throw new IOException("Set auto exposure gain limitation ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set auto exposure gain limitation failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 获取AE曝光限制
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static async Task<UvcValues> GetAutoExposureLimitationAsync(string hidPath, UvcValueFlags flags)
    {
        // The five-byte reply format reads these values as 32-bit integers, matching the four-byte
        // setter payload.
        return await GetUvcValuesAsync(hidPath, flags, new UvcValueCommand(0x29, 0x4C, 0x29, 0x4D, 5, "auto exposure gain limitation"));
    }

    /// <summary>
    /// 设置区域曝光模式
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="mode"></param>
    /// <returns></returns>
    public static async Task SetAutoRegionalExposureModeAsync(string hidPath, SytazoRegionalExposureMode mode)
    {
        var buffer = new byte[] { (byte)mode, 0 }; // [mode, reserved]
        await HidControlRequestAsync(hidPath, 0x29, 0x52, buffer, 0x29, 0x53, data =>
        {
            if (data.Length != 1) throw new IOException("Set auto regional exposure mode ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set auto regional exposure mode failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 获取区域曝光模式
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static async Task<UvcValues> GetAutoRegionalExposureValuesAsync(string hidPath, UvcValueFlags flags)
    {
        return await GetUvcValuesAsync(hidPath, flags, new UvcValueCommand(0x29, 0x50, 0x29, 0x51, 3, "auto regional exposure mode"));
    }

    /// <summary>
    /// 设置手动曝光快门速度
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="value">Range[0x01 - 0x11], value = 2^(val-1)s, 0x01 = 1s, 0x12 = 1/20000s</param>
    /// <returns></returns>
    public static async Task SetManualExposureShutterAsync(string hidPath, byte value)
    {
        // The value is not range-checked here. It fills the first of four payload bytes.
        var buffer = new byte[] { value, 0x00, 0x00, 0x00 };
        await HidControlRequestAsync(hidPath, 0x29, 0x42, buffer, 0x29, 0x43, data =>
        {
            if (data.Length != 1) throw new IOException("Set manual exposure shutter ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set manual exposure shutter failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 获取曝光快门速度
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static async Task<UvcValues> GetManualExposureShutterAsync(string hidPath, UvcValueFlags flags)
    {
        return await GetUvcValuesAsync(hidPath, flags, new UvcValueCommand(0x29, 0x40, 0x29, 0x41, 5, "manual exposure shutter"));
    }

    /// <summary>
    /// 设置手动曝光光圈参数
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="value">[0, 16]</param>
    /// <returns></returns>
    public static async Task SetManualExposureApertureAsync(string hidPath, byte value)
    {
        // Only 0 to 16 is accepted, and the byte type already rules out negatives.
        if (value > 16)
        {
            throw new ArgumentOutOfRangeException(nameof(value), value, "Manual exposure aperture value out of range");
        }
        var buffer = new byte[] { value, 0x00, 0x00, 0x00 };
        await HidControlRequestAsync(hidPath, 0x29, 0x4E, buffer, 0x29, 0x4F, data =>
        {
            if (data.Length != 1) throw new IOException("Set manual exposure aperture ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set manual exposure aperture failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 获取光圈参数属性
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static async Task<UvcValues> GetManualExposureApertureAsync(string hidPath, UvcValueFlags flags)
    {
        return await GetUvcValuesAsync(hidPath, flags, new UvcValueCommand(0x29, 0x4C, 0x29, 0x4D, 5, "manual exposure aperture"));
    }

    /// <summary>
    /// 设置手动曝光增益参数
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="value">Range[1 - 16]</param>
    /// <returns></returns>
    public static async Task SetManualExposureGainAsync(string hidPath, byte value)
    {
        // Gain must be 1 to 16, so 0 is rejected as well as values above 16.
        if (value < 1 || value > 16)
            throw new ArgumentOutOfRangeException(nameof(value), "Manual exposure gain value out of range");
        var buffer = new byte[] { value, 0x00, 0x00, 0x00 };
        await HidControlRequestAsync(hidPath, 0x29, 0x46, buffer, 0x29, 0x47, data =>
        {
            if (data.Length != 1) throw new IOException("Set manual exposure gain ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set manual exposure gain failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 获取增益参数属性
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static async Task<UvcValues> GetManualExposureGainAsync(string hidPath, UvcValueFlags flags)
    {
        // Gain values use the five-byte format and are read as 32-bit integers.
        return await GetUvcValuesAsync(hidPath, flags, new UvcValueCommand(0x29, 0x44, 0x29, 0x45, 5, "manual exposure gain"));
    }

    /// <summary>
    /// 启用/禁用视频围栏
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="enable"></param>
    /// <returns></returns>
    public static async Task EnableVideoFenceAsync(string hidPath, bool enable)
    {
        // The flag is one byte, and the device must reply with a single 0x00.
        var buffer = new Memory<byte>([(byte)(enable ? 0x01 : 0x00)]);
        await HidControlRequestAsync(hidPath, 0x20, 0x5C, buffer, 0x20, 0x5D, data =>
        {
            if (data.Length != 1) throw new IOException("Enable video fence ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set video fence failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 视频围栏是否启用
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<bool> IsVideoFenceEnabledAsync(string hidPath)
    {
        return await HidControlRequestAsync(hidPath, 0x20, 0x5E, 0x20, 0x5F, data =>
        {
            if (data.Length != 1) throw new IOException("Get video fence state ack data length failed");
            return data.Span[0] == 0x01;
        });
    }

    /// <summary>
    /// 启用/禁用视频围栏测量
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="enable"></param>
    /// <returns></returns>
    public static async Task EnableVideoFenceMeasureAsync(string hidPath, bool enable)
    {
        var buffer = new Memory<byte>([(byte)(enable ? 0x01 : 0x00)]);
        await HidControlRequestAsync(hidPath, 0x20, 0x58, buffer, 0x20, 0x59, data =>
        {
            if (data.Length != 1) throw new IOException("Enable video fence measure ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set video fence measure failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 视频围栏测量是否启用
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<bool> IsVideoFenceMeasureEnabledAsync(string hidPath)
    {
        return await HidControlRequestAsync(hidPath, 0x20, 0x5A, 0x20, 0x5B, data =>
        {
            if (data.Length != 1) throw new IOException("Get video fence measure state ack data length failed");
            // 0xFF is reported as not supported. Any other byte is a state, with 0x01 meaning
            // enabled.
            if (data.Span[0] == 0xFF) throw new NotSupportedException("Video fence measure not supported");
            return data.Span[0] == 0x01;
        });
    }

    /// <summary>
    /// 获取视频围栏检测到的人脸数量
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    private static async Task<byte> GetVideoFenceFaceCountAsync(string hidPath)
    {
        // Returns the raw count byte, 0 to 255, which bounds the paging in
        // GetVideoFenceFacePositionsAsync.
        return await HidControlRequestAsync(hidPath, 0x20, 0x6C, 0x20, 0x6D, data =>
        {
            if (data.Length != 1) throw new IOException("Get video fence face count ack data length failed");
            return data.Span[0];
        });
    }

    /// <summary>
    /// 获取视频围栏人脸坐标信息
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<IReadOnlyList<VideoFenceFaceInfo>> GetVideoFenceFacePositionsAsync(string hidPath)
    {
        // The count is read first and bounds the loop. Positions are then fetched in pages,
        // starting at offset i.
        var count = await GetVideoFenceFaceCountAsync(hidPath);
        Logger.Info($"Get video fence face count: {count}");
        var result = new List<VideoFenceFaceInfo>();
        // i is advanced inside the acknowledgement filter by the number of records in each reply,
        // so the loop moves by whole pages. A 57-byte payload holds at most three 18-byte records.
        for (var i = (byte)0; i < count;)
        {
            // The single request byte is the index of the first face wanted. With a count of 5 and
            // three faces per reply, requests go out with offsets 0 and 3.
            var data = await HidControlRequestAsync(hidPath, 0x20, 0x6E, new Memory<byte>([i]), 0x20, 0x6F, data =>
            {
                Logger.Info($"Get video fence face position, offset: {i}, count: {data.Length}");
                // Each 18-byte record holds the face number and a danger flag (0x01 is true). Then
                // come x, y, width and height as little-endian 16-bit values, and confidence and
                // similarity as little-endian floats. The length must be a multiple of 18; a
                // partial last record makes a read run past the span, and the call fails.
                if (data.Length < 18) throw new IOException($"Get video fence face position invalid data length: {data.Length}");
                var list = new List<VideoFenceFaceInfo>();
                for (int j = 0; j < data.Length; j += 18)
                {
                    var faceInfo = new VideoFenceFaceInfo(
                        faceNo: data.Span[j],
                        dangerDetected: data.Span[j + 1] == 0x01,
                        x: BinaryPrimitives.ReadInt16LittleEndian(data.Span[(j + 2)..]),
                        y: BinaryPrimitives.ReadInt16LittleEndian(data.Span[(j + 4)..]),
                        width: BinaryPrimitives.ReadInt16LittleEndian(data.Span[(j + 6)..]),
                        height: BinaryPrimitives.ReadInt16LittleEndian(data.Span[(j + 8)..]),
                        confidence: BinaryPrimitives.ReadSingleLittleEndian(data.Span[(j + 10)..]),
                        similarity: BinaryPrimitives.ReadSingleLittleEndian(data.Span[(j + 14)..]));
                    list.Add(faceInfo);
                }
                // Advancing by whole records keeps the next offset in step with what was parsed:
                // 54 bytes move i on by three.
                i = (byte)(i + (data.Length / 18));
                return list;
            });
            // data here is the list the filter returned. Inside the lambda the same name refers to
            // the raw reply.
            result.AddRange(data);
        }
        return result;
    }

    /// <summary>
    /// 设置视频围栏区域坐标点个数
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    private static async Task SetVideoFenceAreaPointCountAsync(string hidPath, byte count)
    {
        // At most 32 points are accepted, and the check runs before any request is sent.
        if (count > 32) throw new ArgumentOutOfRangeException($"Video fence point count too long: {count}, max: 32");
        var buffer = new Memory<byte>([count]);
        await HidControlRequestAsync(hidPath, 0x20, 0x76, buffer, 0x20, 0x77, data =>
        {
            if (data.Length != 1) throw new IOException("Set video fence area point count ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set video fence point count failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 设置视频围栏区域坐标点
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="points"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public static async Task SetVideoFenceAreaPointsAsync(string hidPath, IReadOnlyCollection<VideoFencePointInfo> points)
    {
        Logger.Info($"Set video fence point count: {points.Count}");
        // The count is sent first, so a collection of more than 32 points fails before any
        // coordinates are written.
        await SetVideoFenceAreaPointCountAsync(hidPath, (byte)points.Count());
        var buffer = new ArrayBufferWriter<byte>();
        foreach (var p in points)
        {
            // GetMemory(9) guarantees room for one record and Advance(9) commits it, so
            // WrittenMemory ends up holding every record in order.
            var memory = buffer.GetMemory(9);
            // Each record is nine bytes: the point number, then X and Y as little-endian floats.
            memory.Span[0] = p.PointNo;
            BinaryPrimitives.WriteSingleLittleEndian(memory.Span[1..], p.X);
            BinaryPrimitives.WriteSingleLittleEndian(memory.Span[5..], p.Y);
            buffer.Advance(9);
        }

        var buffer2 = buffer.WrittenMemory;
        var remaing = buffer.WrittenCount;
        // Each request carries whole records only: 57 / 9 × 9 = 54 bytes, six points. Ten points
        // (90 bytes) go out as 54 then 36 bytes, and zero points send only the count.
        int offset = 0, size = HidCtrlDataMaxSize / 9 * 9;
        while (remaing > 0)
        {
            var currentSize = remaing > size ? size : remaing;
            await HidControlRequestAsync(hidPath, 0x20, 0x60, buffer2.Slice(offset, currentSize), 0x20, 0x61, data =>
            {
                // Any reply that is empty, or that starts with a byte other than 0x00, fails the
                // call.
                if (data.IsEmpty || data.Span[0] != 0x00) throw new IOException($"Set video fence point failed: 0x{data.Span[0]:X2}");
            });
            offset += currentSize;
            remaing -= currentSize;
        }
    }

    /// <summary>
    /// 获取视频围栏区域坐标点个数
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    private static async Task<byte> GetVideoFenceAreaPointCountAsync(string hidPath)
    {
        return await HidControlRequestAsync(hidPath, 0x20, 0x78, 0x20, 0x79, data =>
        {
            if (data.Length != 1) throw new IOException("Get video fence area point count ack data length failed");
            return data.Span[0];
        });
    }

    /// <summary>
    /// 获取视频围栏区域坐标点
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<IReadOnlyCollection<VideoFencePointInfo>> GetVideoFenceAreaPointsAsync(string hidPath)
    {
        // Paged like the face positions: the count bounds the loop, and each reply advances the
        // offset by its record count.
        var count = await GetVideoFenceAreaPointCountAsync(hidPath);
        Logger.Info($"Get video fence point count: {count}");
        var result = new List<VideoFencePointInfo>();
        for (var i = (byte)0; i < count;)
        {
            var data = await HidControlRequestAsync(hidPath, 0x20, 0x62, new Memory<byte>([i]), 0x20, 0x63, data =>
            {
                // Records are nine bytes: point number, then X and Y as little-endian floats. This
                // is the layout SetVideoFenceAreaPointsAsync writes.
                if (data.Length < 9) throw new IOException($"Get video fence point invalid data length: {data.Length}");
                var list = new List<VideoFencePointInfo>();
                for (int j = 0; j < data.Length; j += 9)
                {
                    var point = new VideoFencePointInfo(
                        pointNo: data.Span[j],
                        x: BinaryPrimitives.ReadSingleLittleEndian(data.Span[(j + 1)..]),
                        y: BinaryPrimitives.ReadSingleLittleEndian(data.Span[(j + 5)..]));
                    list.Add(point);
                }
                i = (byte)(i + (data.Length / 9));
                return list;
            });
            result.AddRange(data);
        }
        return result;
    }

    /// <summary>
    /// 获取视频围栏区域水印个数
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    private static async Task<byte> GetVideoFenceAreaProjectionCountAsync(string hidPath)
    {
        return await HidControlRequestAsync(hidPath, 0x20, 0x7A, 0x20, 0x7B, data =>
        {
            if (data.Length != 1) throw new IOException("Get video fence area projection count ack data length failed");
            return data.Span[0];
        });
    }

    /// <summary>
    /// 获取视频围栏区域水印
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<IReadOnlyCollection<VideoFenceProjectionInfo>> GetVideoFenceAreaProjectionsAsync(string hidPath)
    {
        var count = await GetVideoFenceAreaProjectionCountAsync(hidPath);
        Logger.Info($"Get video fence projection count: {count}");
        var result = new List<VideoFenceProjectionInfo>();
        for (var i = (byte)0; i < count;)
        {
            var data = await HidControlRequestAsync(hidPath, 0x20, 0x74, new Memory<byte>([i]), 0x20, 0x75, data =>
            {
                // Projection records are five bytes: point number, then X and Y as little-endian
                // 16-bit integers, so up to eleven fit in one 57-byte reply.
                if (data.Length < 5) throw new IOException($"Get video fence projection point invalid data length: {data.Length}");
                var list = new List<VideoFenceProjectionInfo>();
                for (int j = 0; j < data.Length; j += 5)
                {
                    var point = new VideoFenceProjectionInfo(
                        pointNo: data.Span[j],
                        x: BinaryPrimitives.ReadInt16LittleEndian(data.Span[(j + 1)..]),
                        y: BinaryPrimitives.ReadInt16LittleEndian(data.Span[(j + 3)..]));
                    list.Add(point);
                }
                i = (byte)(i + (data.Length / 5));
                return list;
            });
            result.AddRange(data);
        }
        return result;
    }

    /// <summary>
    /// 设置视频围栏假脸区域个数
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public static async Task SetVideoFenceFakeHeadCountAsync(string hidPath, byte count)
    {
        // At most 32 areas are accepted. Unlike the point-count setter, this one is public.
        if (count > 32) throw new ArgumentOutOfRangeException($"Video fence fake head count too long: {count}, max: 32");
        var buffer = new Memory<byte>([count]);
        await HidControlRequestAsync(hidPath, 0x20, 0x70, buffer, 0x20, 0x71, data =>
        {
            if (data.Length != 1) throw new IOException("Set video fence fake head count ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set video fence fake head count failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 设置视频围栏假脸区域坐标
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="points"></param>
    /// <returns></returns>
    public static async Task SetVideoFenceFakeHeadPostionsAsync(string hidPath, IReadOnlyCollection<VideoFenceFakeHeadInfo> points)
    {
        Logger.Info($"Set video fence fake head count: {points.Count}");
        await SetVideoFenceFakeHeadCountAsync(hidPath, (byte)points.Count());
        // Each area is a nine-byte record: head number, then X, Y, width and height as
        // little-endian 16-bit integers.
        var buffer = new ArrayBufferWriter<byte>();
        foreach (var p in points)
        {
            var memory = buffer.GetMemory(9);
            memory.Span[0] = p.HeadNo;
            BinaryPrimitives.WriteInt16LittleEndian(memory.Span[1..], p.X);
            BinaryPrimitives.WriteInt16LittleEndian(memory.Span[3..], p.Y);
            BinaryPrimitives.WriteInt16LittleEndian(memory.Span[5..], p.Width);
            BinaryPrimitives.WriteInt16LittleEndian(memory.Span[7..], p.Height);
            buffer.Advance(9);
        }

        var buffer2 = buffer.WrittenMemory;
        var remaing = buffer.WrittenCount;
        // Sent in the same 54-byte, six-record chunks as the fence points.
        int offset = 0, size = HidCtrlDataMaxSize / 9 * 9;
        while (remaing > 0)
        {
            var currentSize = remaing > size ? size : remaing;
            await HidControlRequestAsync(hidPath, 0x20, 0x72, buffer2.Slice(offset, currentSize), 0x20, 0x73, data =>
            {
                // Returns only for a non-empty reply that starts with 0x00; anything else throws.
                if (!data.IsEmpty && data.Span[0] == 0x00) return;
                throw new IOException($"Set video fence fake head failed: 0x{data.Span[0]:X2}");
            });
            offset += currentSize;
            remaing -= currentSize;
        }
    }
}
