/// <summary>
/// Download stages valued 0 (Waiting) to 4 (Finished); an unset field reads as Waiting.
/// </summary>
internal enum DownloadPhase
{
    Waiting,
    Connecting,
    Downloading,
    Verifying,
    Finished
}
