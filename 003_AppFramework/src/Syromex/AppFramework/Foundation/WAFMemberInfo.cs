/*
 * Copies a member session's profile values into public fields at construction and keeps the
 * session so an avatar download can be started later. Failures in that download are reported and
 * logged rather than thrown.
 */
using System;
using Syromex.AppFramework.Tasks;

namespace Syromex.AppFramework.Foundation {
    public class WAFMemberInfo {
        private IMemberSession profile;
        private CrashReporter errorReporter;
        public string UserName;
        public string Email;
        public string NickName;
        public string FirstName;
        public string LastName;
        public string AvatarUrl;
        public string ForumLoginUrl;
        public string ForumLogoutUrl;

        internal WAFMemberInfo(IMemberSession profile, CrashReporter errorReporter) {
            this.errorReporter = errorReporter;
            this.profile = profile;

            UserName = profile.GetUserName();
            NickName = profile.Description();
            Email = profile.Label();
            FirstName = profile.Comment();
            LastName = profile.Owner();
            AvatarUrl = profile.Location();
            
            // Only the forum URLs are guarded. If Author() throws, both URLs stay null; if
            // Category() throws, the login URL is already set and only the logout URL stays null.
            // An exception from any call above this block leaves the constructor.
            try {
                ForumLoginUrl = profile.Author();
                ForumLogoutUrl = profile.Category();
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Returns null when there is no session or when starting the download throws. In the
        /// throwing case, the exception is first passed to the crash reporter, if one was given,
        /// and logged.
        /// </summary>
        public IDownloadFileTask GetAvatarFile(Object userState) {
            try {
                if (profile != null) {
                    return profile.StartFileDownload(userState);
                }
            }
            catch (Exception exp) {
                if (errorReporter != null) {
                    errorReporter.createReport(exp);
                }
                Logger.Error("GetAvatarFile Error: ", exp);
            }

            return null;
        }
    }
}
