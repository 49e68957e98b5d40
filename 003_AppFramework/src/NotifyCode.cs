/// <summary>
/// Codes 3 to 12 with 6 absent; Code12 and Code12Alias share 12, so converting 12 to a name may
/// give either one.
/// </summary>
public enum NotifyCode
{
    Code3 = 3,
    Code4,
    Code5 = 5,
    Code7 = 7,
    Code8,
    Code9,
    Code10,
    Code11,
    Code12 = 12,
    Code12Alias = 12
}
