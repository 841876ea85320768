namespace FenvaLin.Player.Core.Download;

/// <summary>
/// Read from PlayerConfig.Download. The announcement manager also derives its files directory from
/// DataDirectory.
/// </summary>
public class DownloadConfig
{
    /// <summary>최대 재시도 횟수</summary>
    public int MaxRetries { get; set; } = 6;

    /// <summary>높은 우선순위로 재배치하기 전 재시도 횟수</summary>
    public int RetriesBeforeRequeue { get; set; } = 3;

    /// <summary>최소 필요 디스크 공간 (기본 100MB)</summary>
    public long MinDiskSpaceBytes { get; set; } = 100 * 1024 * 1024;

    /// <summary>최소 필요 트랙 수 (기본 3곡)</summary>
    public int MinTracksToPlay { get; set; } = 3;

    /// <summary>다운로드 속도 제한 (바이트/초, 0=무제한)</summary>
    public long SpeedLimitBytesPerSecond { get; set; } = 0;

    /// <summary>진행 알림 간격 (ms, 기본 100ms)</summary>
    public int ProgressIntervalMs { get; set; } = 100;

    /// <summary>스톨 타임아웃 (ms, 기본 30초)</summary>
    public int StallTimeoutMs { get; set; } = 30_000;

    /// <summary>청크 크기 (바이트, 기본 64KB)</summary>
    public int ChunkSizeBytes { get; set; } = 65_536;

    /// <summary>데이터 디렉토리 (다운로드 파일 저장 위치)</summary>
    public string DataDirectory { get; set; } = "data";

    /// <summary>
    /// 작업 대기 중일 때 우선순위 재평가 주기 (초, 기본 30초).
    /// </summary>
    public int PriorityCheckIntervalSeconds { get; set; } = 30;

    /// <summary>
    /// These delays are in milliseconds. The defaults are 0.1 s, 30 s and 10 s.
    /// </summary>
    public int InterDownloadDelayMs { get; set; } = 100;
    public int DiskFullDelayMs { get; set; } = 30_000;
    public int EmptyQueueDelayMs { get; set; } = 10_000;
}
