/// <summary>
/// Holds fixed values shared by the rest of the program: 133 GUID strings, registry key paths in
/// native and Wow6432Node pairs, registry value names, package ids, file and type names, host
/// names, and web addresses. Nothing here runs at startup except the one static array initializer.
/// Each const value is copied into the code that reads it when that code is compiled, so a new
/// value takes effect only where callers are rebuilt. The address members come in three shapes:
/// format strings with numbered placeholders, prefixes that need a tail appended, and complete
/// addresses. Callers must use each one in its own shape.
/// </summary>
internal sealed class AppConstants
{
    /// <summary>
    /// IdentifierGuid0 through IdentifierGuid132 are 133 GUIDs kept as uppercase strings in the
    /// hyphenated 8-4-4-4-12 form without braces. Guid.Parse accepts that form. Comparing one of
    /// these with Guid.ToString() output needs a case-insensitive comparison, because ToString()
    /// writes lowercase.
    /// </summary>
    public const string IdentifierGuid0 = "DF8F1D61-42E8-42A8-8B59-F8FD5C77BBF9";

    public const string IdentifierGuid1 = "BB6FE449-261E-409B-B2FA-DCCC08CD2067";

    public const string IdentifierGuid2 = "28852116-5879-4136-8134-9B71287F3404";

    public const string IdentifierGuid3 = "48269588-BCD9-4C29-8232-D762FDBE3782";

    public const string IdentifierGuid4 = "CE8EE441-B016-4B12-AE0A-5F98EC655D64";

    public const string IdentifierGuid5 = "8BFD0D5D-FDD6-45B1-BB85-2656E7EDE811";

    public const string IdentifierGuid6 = "2A578AFA-5C6B-46DC-AAFD-3DFA194E148A";

    public const string IdentifierGuid7 = "8C6AAB02-76A5-492D-B09E-DD398432B4BE";

    public const string IdentifierGuid8 = "DECBB13D-816A-431C-9EB6-7260D29C0272";

    public const string IdentifierGuid9 = "96C9B47E-17F5-4D36-A313-350C7B53D499";

    public const string IdentifierGuid10 = "4B6A0A7C-91D9-4876-A604-2BB87497E50D";

    public const string IdentifierGuid11 = "0AA2F777-2693-49EF-B3F9-44B394CCA4F7";

    public const string IdentifierGuid12 = "76BB3DDF-D821-4575-80BC-4420DF6BA23C";

    public const string IdentifierGuid13 = "7BC14D1C-F506-42B2-93C0-3221AB1D1D47";

    public const string IdentifierGuid14 = "07645437-0DD6-4216-B3C2-D7F0DAE01474";

    public const string IdentifierGuid15 = "5D8AE5BC-0CD8-40C0-BDAC-28786993C3F6";

    public const string IdentifierGuid16 = "459FC38A-5853-4D49-B189-C0A198A076F7";

    public const string IdentifierGuid17 = "BFEAAC7D-3760-4535-8FFF-73EF15309817";

    public const string IdentifierGuid18 = "52206F18-5676-4E0F-B80B-BC1E46B8606C";

    public const string IdentifierGuid19 = "470E55F0-EE50-4C6C-8183-BD398498E568";

    public const string IdentifierGuid20 = "B990A3D6-C70C-4967-A931-2A576C037349";

    public const string IdentifierGuid21 = "29E7372D-6FC1-4439-971F-02094DF73547";

    public const string IdentifierGuid22 = "3BCE286D-F9C4-41C6-8888-B14AA6BC96B3";

    public const string IdentifierGuid23 = "AB12436C-A27D-49B9-BC95-D28555CFC7A6";

    public const string IdentifierGuid24 = "244B06D3-3522-4EBA-A200-A4A0237FD8A5";

    public const string IdentifierGuid25 = "586745B6-A11E-429C-8830-B2FE160B0CCF";

    public const string IdentifierGuid26 = "E14F2D53-A570-484A-8F1C-3A1346A70DB7";

    public const string IdentifierGuid27 = "BCBBB224-8375-48CB-B287-E7BCA82EE380";

    public const string IdentifierGuid28 = "FE3BC1B9-3BD6-43BD-9ACD-B53133C1B7CC";

    public const string IdentifierGuid29 = "55420153-33D6-4BD9-B358-A836AD8BD745";

    public const string IdentifierGuid30 = "C529027A-1694-4D23-8DDA-E30D59F384E5";

    public const string IdentifierGuid31 = "813A395F-E126-44F1-8FCE-03CA3B32009D";

    public const string IdentifierGuid32 = "93FF3A01-3969-483F-B4E8-A53766C8F512";

    public const string IdentifierGuid33 = "67AF1133-B2FC-418F-BBB1-FECD141BABFB";

    public const string IdentifierGuid34 = "417FE50D-9E08-4177-8CB0-CCA79E41B190";

    public const string IdentifierGuid35 = "E8A9EC2C-76D2-49D8-964B-27A41C679E97";

    public const string IdentifierGuid36 = "64F86EB0-2476-4CAE-84D2-3CB73209A54A";

    public const string IdentifierGuid37 = "B9C8AB68-61E2-474A-95A1-BFD912D9E320";

    public const string IdentifierGuid38 = "47CBEF5B-D21A-4B39-8408-2C40F3DFBA8C";

    public const string IdentifierGuid39 = "08354FF3-DF86-4AA4-917B-488D0C760B49";

    public const string IdentifierGuid40 = "BA111E5D-BA28-4BA7-8BC7-44E514795FCB";

    public const string IdentifierGuid41 = "AD1F3E0F-13AB-47AC-8535-1792F9F8C756";

    public const string IdentifierGuid42 = "3AE6E571-86FE-4ACE-93D5-A75DC62E52A5";

    public const string IdentifierGuid43 = "AF63636F-134C-47D7-A080-9077A6864AA4";

    public const string IdentifierGuid44 = "5A338EB1-0F4C-4514-88A4-5464F2AC87BA";

    public const string IdentifierGuid45 = "8FE6970B-4CEF-4457-8AA3-E506BA361DB6";

    public const string IdentifierGuid46 = "018EA548-4712-48EB-A68E-F94F9195F21A";

    public const string IdentifierGuid47 = "182C9108-EE03-4078-95B9-6D807C73990A";

    public const string IdentifierGuid48 = "E0A8ABE5-2D8A-4069-82F9-2C4DBC61FCE0";

    public const string IdentifierGuid49 = "F1779F1C-3D67-4CD6-BF3E-A39E469E599B";

    public const string IdentifierGuid50 = "86B47A2D-C386-4E7A-80E5-FE9757688838";

    public const string IdentifierGuid51 = "567DE12E-5D9E-40E1-A81A-FAD814BB52F1";

    public const string IdentifierGuid52 = "175D3C3F-3549-4E21-BBBE-BB61A6E39FBA";

    public const string IdentifierGuid53 = "EBC6578F-548D-4530-8D38-D081FF822349";

    public const string IdentifierGuid54 = "E753FC5C-2F07-4215-A88A-9A5EFE2E92EB";

    public const string IdentifierGuid55 = "54397E23-CEDE-402B-9B62-F16D01836EE7";

    public const string IdentifierGuid56 = "8E7E8237-A44A-4E81-8179-7C1544E4DC67";

    public const string IdentifierGuid57 = "3162149C-6F7F-4B59-BDF0-B7BB589DD289";

    public const string IdentifierGuid58 = "3657C0DC-F07A-4F14-AE23-5377A7685A41";

    public const string IdentifierGuid59 = "199BE340-30AC-40E1-B72B-0E86E7A80BED";

    public const string IdentifierGuid60 = "F8096DF9-BB96-4AF3-AAA9-D1E00A7D1989";

    public const string IdentifierGuid61 = "F8E91D4C-9B13-4335-9AA2-BB8707F2A43A";

    public const string IdentifierGuid62 = "0DD8BFB3-C15F-4433-A575-D0E1209E458B";

    public const string IdentifierGuid63 = "1F1A00E2-8C5B-4A50-9BA1-2D2DA65393EE";

    public const string IdentifierGuid64 = "3BDC39D7-4753-4CCA-9B96-401D4F34A305";

    public const string IdentifierGuid65 = "2BA0E883-4729-4E4D-BB7F-3E941B05BB80";

    public const string IdentifierGuid66 = "9AF0DAB7-9184-4388-BB0D-0344EB6F608B";

    public const string IdentifierGuid67 = "07342882-9143-4ABD-8847-C5704629F45B";

    public const string IdentifierGuid68 = "8E91D784-B9B8-40FD-8029-B3E5D6DAB46F";

    public const string IdentifierGuid69 = "944F78A9-DF92-4AC6-9AC6-68785F8BA465";

    public const string IdentifierGuid70 = "92DE42FC-7849-4FC3-A538-1296E220551B";

    public const string IdentifierGuid71 = "33AB19D2-DBB2-493C-948D-F249931A1C4D";

    public const string IdentifierGuid72 = "0D66DD6B-C36E-4FCC-A990-8A7E94666BF5";

    public const string IdentifierGuid73 = "2E4329AB-46D1-463A-886B-B1D501A25449";

    public const string IdentifierGuid74 = "71F93478-CF36-433C-B5BA-A6543DE4244A";

    public const string IdentifierGuid75 = "D91229DC-ABA4-4F14-AA1F-4E7E40F18B90";

    public const string IdentifierGuid76 = "BE94D841-792F-4EAC-B141-B861A88D68CF";

    public const string IdentifierGuid77 = "F8E115A1-58EB-482C-92E1-C08F9B9406C1";

    public const string IdentifierGuid78 = "9C8117D2-1F33-4644-A268-B793D2742148";

    public const string IdentifierGuid79 = "40C45A69-54EA-4C60-8377-8179195CADD9";

    public const string IdentifierGuid80 = "0BE43696-F65C-4C6D-9DB5-DA9F5B032BEA";

    public const string IdentifierGuid81 = "009264C9-6383-4EBA-827F-14672EA5EC4A";

    public const string IdentifierGuid82 = "499A840C-B7F9-4E03-9A59-4E3024E9E6AD";

    public const string IdentifierGuid83 = "0F3D23C6-45BA-4FCB-AE10-D2DFAA60F008";

    public const string IdentifierGuid84 = "46856096-7BBA-4C8F-B2F7-46CBEB0FA415";

    public const string IdentifierGuid85 = "1A4FBDD4-7F5A-4727-88D6-80AAB1CDE951";

    public const string IdentifierGuid86 = "92889FA5-7726-4880-957E-70C41DCE87A8";

    public const string IdentifierGuid87 = "A9A32E56-EE2E-47AC-B90B-5C8D443B978C";

    public const string IdentifierGuid88 = "849C7A07-DCF6-4545-B61E-9CDBE96E9E1E";

    public const string IdentifierGuid89 = "AE0E9AC6-941D-4FB1-9E71-FB3B8B0D1834";

    public const string IdentifierGuid90 = "C5565663-90F1-4FCC-9AEE-87D4681F28D5";

    public const string IdentifierGuid91 = "40A18AED-BED4-4F3B-9AC3-AF07CFAEFCD9";

    public const string IdentifierGuid92 = "9539B032-E0DC-4E0F-8521-F597353D12FD";

    public const string IdentifierGuid93 = "48536692-EC14-432B-A561-751675B79BF9";

    public const string IdentifierGuid94 = "F8CB7DD7-6D6E-4405-AE1E-706068953346";

    public const string IdentifierGuid95 = "42ABAEBE-CB57-475D-9BCF-D6B95A86A27A";

    public const string IdentifierGuid96 = "EBE61332-12CF-49D0-80BE-6DAA3C05C6F2";

    public const string IdentifierGuid97 = "F330B61B-3377-46F4-AA23-99F43F6F11CC";

    public const string IdentifierGuid98 = "4F4B06F6-BE83-463C-9467-A914F0E380CB";

    public const string IdentifierGuid99 = "0E7717EC-94EE-4621-B38A-BF12F23FA05A";

    public const string IdentifierGuid100 = "B12BDD9A-F30F-42CF-BE28-BF8CA14D1014";

    public const string IdentifierGuid101 = "D6912EA6-7E0A-4A30-8E7F-6380D8FB04D6";

    public const string IdentifierGuid102 = "57863A70-80C3-45B8-AE66-3F365489FAF6";

    public const string IdentifierGuid103 = "FB6CF73C-0707-49CC-BA8B-128657BEF277";

    public const string IdentifierGuid104 = "4B06915E-07F8-4E2D-AD4F-CFAF56F4842E";

    public const string IdentifierGuid105 = "0D6DE2C2-AB25-4588-B4D9-2A444D47D287";

    public const string IdentifierGuid106 = "C838C9C9-6B3F-43E3-B9C4-056CF19E3595";

    public const string IdentifierGuid107 = "7ECCE341-B13C-4478-97CD-52BBFF6D57E8";

    public const string IdentifierGuid108 = "A27D7AFC-9ECF-47C1-9A8A-D8D0C73D81B0";

    public const string IdentifierGuid109 = "C6C47BB5-182E-43E3-B8F0-3E54BE106FB8";

    public const string IdentifierGuid110 = "E1723E6F-8437-4473-9DE2-A9E04AB806C1";

    public const string IdentifierGuid111 = "51525F05-1149-44F3-BFB4-4C843D5456D2";

    public const string IdentifierGuid112 = "318213F1-9F01-4614-B23C-9ABB0E54EC1A";

    public const string IdentifierGuid113 = "911D8048-29C2-4FBB-B7EB-5E6A9E5A415C";

    public const string IdentifierGuid114 = "08E20642-7527-4F01-A13A-892BB65C20E8";

    public const string IdentifierGuid115 = "71279666-0941-4D3E-A6B7-5F5B96E51DC2";

    public const string IdentifierGuid116 = "7A224225-DACB-4959-98B8-15A16E5E75B2";

    public const string IdentifierGuid117 = "8F01F636-8671-4583-8FF1-F5BAD090D968";

    public const string IdentifierGuid118 = "9D3706E1-07D0-4C07-AF18-7ACD7737C561";

    public const string IdentifierGuid119 = "246497D1-C514-4E93-81B8-BD71AF85DFBB";

    public const string IdentifierGuid120 = "C3C1881E-B2A6-4729-9ADE-019BD3F54E2A";

    public const string IdentifierGuid121 = "CF334507-31C2-4311-B8D4-271E5AA92AF6";

    public const string IdentifierGuid122 = "5FF63AAE-F969-42C4-86CE-5AB56B0C964F";

    public const string IdentifierGuid123 = "E15A1927-C19F-4256-8F7F-6D02569BA567";

    public const string IdentifierGuid124 = "4FB6C266-FD37-4FB7-BD0A-230667AD47F9";

    public const string IdentifierGuid125 = "ED09A921-8D0D-4DC2-A760-CDFCE6F6B7C4";

    public const string IdentifierGuid126 = "DA3C42B1-BBB0-4EDF-B034-9DE80CC9AB23";

    public const string IdentifierGuid127 = "A71E419B-6A4C-4D18-BBE9-1F9C7BDA42DF";

    public const string IdentifierGuid128 = "60867D3B-35BA-43AF-A4E0-50185B06B36C";

    public const string IdentifierGuid129 = "E79136F1-54DA-4EFC-AD86-C01FDABB18A3";

    public const string IdentifierGuid130 = "422BA60D-75D6-4650-BB0D-8A6D5FA202F8";

    public const string IdentifierGuid131 = "D813BFF4-E07D-472C-BE70-E10E7B2F021A";

    public const string IdentifierGuid132 = "4AFA4291-13B8-4E62-90B0-59C3B35FB6E4";

    /// <summary>
    /// These are relative key paths with no hive. The doubled backslash in the literal is one
    /// backslash in the value. Each Wow64 variant inserts Wow6432Node after Software, which is
    /// where 32-bit views of the same keys live on 64-bit Windows. Code that must find the keys
    /// under either view should try both members of the pair.
    /// </summary>
    public const string RegistryPathDormetia = "Software\\Dormetia";

    public const string RegistryPathDormetiaWow64 = "Software\\Wow6432Node\\Dormetia";

    public const string RegistryPathWafCX = "Software\\WafCX";

    public const string RegistryPathWafCXWow64 = "Software\\Wow6432Node\\WafCX";

    /// <summary>
    /// This key, and its Wow64 twin, sit one level below the vendor keys above. Opening or deleting
    /// the parent key with its subtree therefore also affects this one.
    /// </summary>
    public const string RegistryPathIafSuite = "Software\\Dormetia\\IAF";

    public const string RegistryPathIafSuiteWow64 = "Software\\Wow6432Node\\Dormetia\\IAF";

    /// <summary>
    /// These are value names read under a key, not key paths. They go to the registry value APIs
    /// after a key has been opened with one of the paths above.
    /// </summary>
    public const string UpdateInstallerFlagValue = "IsWAFUpdateInstaller";

    public const string InstallingIafUpdateValue = "InstallingIAFUpdate";

    /// <summary>
    /// Package ids use reverse-domain form. The updater id is the application id plus ".updater",
    /// so a StartsWith test against AppPackageId also matches UpdaterPackageId. Use an exact
    /// comparison where the two must be told apart.
    /// </summary>
    public const string AppPackageId = "com.dormetia.waf";

    public const string UpdaterPackageId = "com.dormetia.waf.updater";

    public const string IsAppServiceValue = "IsAppService";

    /// <summary>
    /// These are bare folder names with no separators. They are meant to be joined with a base
    /// directory through Path.Combine.
    /// </summary>
    public const string VendorFolderName = "Dormetia";

    public const string ProductFolderName = "Waf";

    /// <summary>
    /// Two update-installer file names exist. UpdateInstallerExecutableName and
    /// UpdateInstallerAltExecutableName differ in spelling, so code that looks for the installer on
    /// disk must check the name it actually expects.
    /// </summary>
    public const string ClientExecutableName = "IsAppClient.exe";

    public const string UpdateInstallerExecutableName = "IsUpdInstaller.exe";

    public const string CommonLibraryName = "IsAppCommon.dll";

    public const string UpdateInstallerAltExecutableName = "IsUpdateInstaller.exe";

    public const string SetupName = "IAFSetup";

    public const string ServiceDisplayName = "Dormetia Application Framework Service";

    /// <summary>
    /// These are type names written as plain strings with their full namespace. Renaming the named
    /// types does not update these values, and the compiler does not check them.
    /// </summary>
    public const string ProductionManagerClassName = "Dormetia.AppFrame.Services.ProductionManager";

    public const string ProductionManagerOutProcName = "IsAppFramework.Services.ProductionManagerOutProc";

    public const string FrameworkShortName = "IAF";

    public const string ChecksumKey1 = "CHECKSUM_KEY_1_PLACEHOLDER";

    public const string ChecksumKey2 = "CHECKSUM_KEY_2_PLACEHOLDER";

    /// <summary>
    /// These two hold host names only, with no scheme or path. A caller must add a scheme and path
    /// before using one as a URI, unlike the prefix constants below.
    /// </summary>
    public const string DownloadHost = "download.dormetia.example";

    public const string WasHost = "was.dormetia.example";

    /// <summary>
    /// These are string.Format templates where {0} is the cart code and {1} is the language.
    /// string.Format does not URL-escape its arguments, so values containing '&amp;' or spaces must
    /// be escaped first.
    /// </summary>
    public const string EmbedCartUrlFormat = "http://shop.dormetia.example/embed/index/?cart_code={0}&lang={1}";

    public const string MyCartUrlFormat = "http://shop.dormetia.example/myCart/?cart_code={0}&lang={1}";

    public const string CheckoutUrlFormat = "http://shop.dormetia.example/checkout/?cart_code={0}&lang={1}";

    /// <summary>
    /// This prefix ends with "id=", so the id is appended directly. For example, appending 42
    /// yields the prefix followed by "42", with no extra separator.
    /// </summary>
    public const string RepurchaseUrlPrefix = "http://shop.dormetia.example/default/repurchase/?id=";

    /// <summary>
    /// These prefixes end in '?'. Callers append a ready-made query string such as "a=1&amp;b=2"
    /// with no leading '?' or '&amp;'.
    /// </summary>
    public const string ShopQueryUrlPrefix = "http://shop.dormetia.example/index.php?";

    public const string WasApiUrlPrefix = "http://was.dormetia.example/v1/?";

    public const string UsApiUrlPrefix = "http://us.dormetia.example/interface.php?";

    public const string WasStatsUrlPrefix = "http://was-stats.dormetia.example/stats/?";

    public const string UsStatsUrlPrefix = "http://us-stats.dormetia.example/stats/?";

    /// <summary>
    /// This template has four placeholders: {0} app id, {1} client signature, {2} language and {3}
    /// sku. The platform and ver parameters are fixed in the text. string.Format needs at least
    /// four arguments here, or it throws FormatException.
    /// </summary>
    public const string LoginAuthUrlFormat = "http://my.dormetia.example/user/loginWafAuth?app_id={0}&client_sign={1}&lang={2}&sku={3}&platform=win&ver=1.0";

    /// <summary>
    /// These are complete addresses used as they are, with no placeholders.
    /// </summary>
    public const string ForgotPasswordUrl = "http://my.dormetia.example/user/forgetPassword";

    public const string PassportHelpUrl = "http://support.dormetia.example/how-tos/how-to-sign-in-my-passport.html";

    public const string SupportUrl = "http://support.dormetia.example/";

    public const string AskQuestionUrl = "https://www.dormetia-jp.example/ask-a-question.html";

    /// <summary>
    /// SupportUrlSecondary currently holds the same text as SupportUrl, and TermsUrlSecondary and
    /// PrivacyUrlSecondary match TermsUrl and PrivacyUrl. They are separate constants, so editing
    /// one member of a pair leaves the other unchanged.
    /// </summary>
    public const string SupportUrlSecondary = "http://support.dormetia.example/";

    public const string TermsUrl = "https://www.dormetia.example/other/terms.html";

    public const string EulaUrl = "https://www.dormetia-jp.example/company/end-user-license-agreement.html";

    public const string TermsUrlSecondary = "https://www.dormetia.example/other/terms.html";

    public const string PrivacyUrl = "https://www.dormetia.example/other/privacy.html";

    public const string PrivacyUrlJp = "https://www.dormetia-jp.example/privacy.html";

    public const string PrivacyUrlSecondary = "https://www.dormetia.example/other/privacy.html";

    /// <summary>
    /// Unlike the const members, this is a static array built once when the type is initialized. It
    /// holds three ints, and every reader shares that same instance.
    /// </summary>
    public static int[] SpecialCodes = new int[]
    {
        0,
        194,
        120
    };
}
