/*
 * Finds UI plugins by scanning the running assembly's directory for plugin DLLs, loading each
 * match and creating an instance of every public, concrete class that implements IBasePlugin. The
 * folder path is built lazily and cached in static state shared by all callers. A load or
 * reflection failure in one file is swallowed, which skips the rest of that file while the scan
 * continues.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.UIPluginManager
{
    public class UIPluginInfo
    {
        private static string _uiPluginFolderRelativePath = @".\";

        private static string _uiPluginFolderName = "";
        #region Properties
        /// <summary>
        /// UI插件的所在目录
        /// </summary>
        public static string UiPluginFolderName
        {
            get
            {
                // The cache is set only when building the path succeeds; after a failure the empty
                // string is returned and the next call tries again.
                if (_uiPluginFolderName.Equals(""))
                {
                    try
                    {
                        // For example, "C:\app" becomes "C:\app\.\", which still resolves to the
                        // assembly's own directory.
                        StringBuilder path = new StringBuilder(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                        path.Append("\\");
                        path.Append(_uiPluginFolderRelativePath);
                        _uiPluginFolderName = path.ToString();
                    }
                    catch(Exception)
                    {
                    }
                }
                    
                return _uiPluginFolderName;
            }          
        }        

        private static readonly string _uiPluginFileNamePattern = @"Obrinix.Presentation.*Plugin.dll";
        private static readonly string _SpecialPluginDll = @"Obrinix.Presentation.SpecialPlugin.dll";
        #endregion

        /// <summary>
        /// 反射功能，查找UI的插件
        /// </summary>
        /// <returns></returns>
        public static List<IBasePlugin> FindPlugins()
        {
            //1、检查当前的插件目录是否正确的
            if (!Directory.Exists(UiPluginFolderName))
            {
                // Callers must handle null here, which differs from an empty list meaning no
                // plugins were found.
                return null;
            }

            List<IBasePlugin> lPluginList = new List<IBasePlugin>();

            string interFaceName = typeof(IBasePlugin).FullName;

            string[] arrFileNames = Directory.GetFiles(UiPluginFolderName);

            //将指定目录下的所有程序集全部加载
            foreach (string fileName in arrFileNames)
            {
                // The pattern is tested against the full path and is not anchored, and its dots
                // match any character. The Special plugin is excluded by a substring test on the same
                // path.
                if (Regex.IsMatch(fileName, _uiPluginFileNamePattern) && !fileName.Contains(_SpecialPluginDll))
                {
                    try
                    {
                        Assembly file = Assembly.LoadFrom(fileName);
                        
                        foreach (Type type in file.GetTypes())
                        {
                            // The interface is matched by its full name, and a class that gets it
                            // through a base class also matches.
                            if (type.IsClass && type.IsPublic && !type.IsAbstract && type.GetInterface(interFaceName) != null)
                            {
                                // This needs a public parameterless constructor; without one the
                                // exception is caught below and the remaining types in this
                                // assembly are skipped.
                                IBasePlugin tempPlugin = (IBasePlugin)file.CreateInstance(type.FullName);

                                lPluginList.Add(tempPlugin);
                            }
                        }
                    }
                    catch(Exception)
                    {

                    }
                }
            }

            //return it 
            return lPluginList;
        }
    }
}
