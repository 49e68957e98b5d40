using Syromex.AppFramework.Tasks;

/// <summary>
/// A BoolResultTask is a ready result: raising its completion marks it completed, so waits end
/// at once, and calls the handlers subscribed since the last raise.
/// </summary>
public partial class BoolResultTask
{
    private void OnCompleted()
    {
        lock (syncRoot)
        {
            isCompleted = true;
        }
        OnCompleted(GetCompletedArgs());
        GetCompletionEvent().Set();
    }
}
