using System.Runtime.InteropServices;

// The classes of the framework's COM server behind the CoClass attributes of its interfaces:
// "new IPreferenceStore()" activates PreferenceStoreImpl, and so on. Activation needs the server
// registered on Windows.

[ComImport]
[Guid(AppConstants.IdentifierGuid13)]
[ClassInterface(ClassInterfaceType.None)]
public class DataSessionImpl
{
}

[ComImport]
[Guid(AppConstants.IdentifierGuid14)]
[ClassInterface(ClassInterfaceType.None)]
public class PreferenceStoreImpl
{
}

[ComImport]
[Guid(AppConstants.IdentifierGuid15)]
[ClassInterface(ClassInterfaceType.None)]
public class RegistrySyncImpl
{
}

[ComImport]
[Guid(AppConstants.IdentifierGuid16)]
[ClassInterface(ClassInterfaceType.None)]
public class SessionHostImpl
{
}

[ComImport]
[Guid(AppConstants.IdentifierGuid18)]
[ClassInterface(ClassInterfaceType.None)]
public class MessageDialogs
{
}

[ComImport]
[Guid(AppConstants.IdentifierGuid19)]
[ClassInterface(ClassInterfaceType.None)]
public class ProductionTasks
{
}
