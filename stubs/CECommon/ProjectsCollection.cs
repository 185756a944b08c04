// Stand-in for the workflow host's routing library (CEActRouting): resolves the paths of a project's settings.
using System.IO;

namespace CEActRouting.Settings
{
    public static class ProjectsCollection
    {
        /// <summary>
        /// A rooted path comes back as it is; a relative one is resolved against the working folder, as the
        /// stand-in has no project folders. Null or empty comes back as it is.
        /// </summary>
        public static string ParseRelativePath(string path, int projectId)
        {
            if (string.IsNullOrEmpty(path) || Path.IsPathRooted(path))
            {
                return path;
            }
            return Path.GetFullPath(path);
        }
    }
}
