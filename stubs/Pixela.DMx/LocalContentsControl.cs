// Stand-in for the vendor device SDK (Pixela.DMx), which can't be had: the titles kept in the PC's local
// storage folder. The folder holds the content files and a metadata file (contents.xml) that lists them with
// their DIDL-Lite properties and the flags set here (protect, watch later, watch count, valid period).
// The folder is the one set through BeginSetLocalStorageDir (kept in the SDK's data folder), else the
// environment variable OBRINIX_LOCAL_STORAGE, else Videos\Obrinix in the user's folders.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Pixela.DMx.Contents;

namespace Pixela.DMx
{
    public sealed class LocalContentsControl
    {
        private const string MetadataFileName = "contents.xml";
        private const string SettingFileName = "local-storage-dir.txt";
        private const string ErrNoEntry = "DMX_Err:0x2.";

        public static readonly LocalContentsControl Instance = new LocalContentsControl();

        private readonly object lockObj = new object();

        private LocalContentsControl()
        {
        }

        public string LocalStorageDir
        {
            get
            {
                var setting = Path.Combine(SdkData.Folder, SettingFileName);
                if (File.Exists(setting))
                {
                    var saved = File.ReadAllText(setting).Trim();
                    if (saved.Length > 0)
                    {
                        return saved;
                    }
                }
                var dir = Environment.GetEnvironmentVariable("OBRINIX_LOCAL_STORAGE");
                if (string.IsNullOrEmpty(dir))
                {
                    var videos = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                    if (string.IsNullOrEmpty(videos))
                    {
                        videos = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    }
                    dir = Path.Combine(videos, "Obrinix");
                }
                return dir;
            }
        }

        #region metadata

        private XElement Load(string dir)
        {
            var path = Path.Combine(dir, MetadataFileName);
            if (File.Exists(path))
            {
                try
                {
                    return XDocument.Load(path).Root;
                }
                catch (System.Xml.XmlException e)
                {
                    throw new DMxInternalException("DMX_Err:0x17.", e);
                }
            }
            return new XElement("contents");
        }

        private void Save(string dir, XElement root)
        {
            Directory.CreateDirectory(dir);
            root.Save(Path.Combine(dir, MetadataFileName));
        }

        private XElement Find(XElement root, CdsObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            foreach (var e in root.Elements("content"))
            {
                if ((string)e.Attribute("id") == obj.At_objectId)
                {
                    return e;
                }
            }
            throw new DMxInternalException(ErrNoEntry);
        }

        private T Read<T>(CdsObject obj, Func<XElement, T> read)
        {
            lock (this.lockObj)
            {
                return read(this.Find(this.Load(this.LocalStorageDir), obj));
            }
        }

        private void Write(CdsObject obj, Action<XElement> write)
        {
            lock (this.lockObj)
            {
                var dir = this.LocalStorageDir;
                var root = this.Load(dir);
                write(this.Find(root, obj));
                this.Save(dir, root);
            }
        }

        private static string Text(XElement e, string name)
        {
            var x = e.Element(name);
            return x == null ? null : x.Value;
        }

        private static CdsContainer ToObject(XElement e, string dir)
        {
            var o = new CdsContainer();
            o.At_objectId = (string)e.Attribute("id");
            o.At_parentId = "17";
            o.Dc_title = Text(e, "title");
            o.Dc_date = ContentDirectory.ParseDate(Text(e, "date"));
            o.Dc_description = Text(e, "description");
            o.Arib_longDescription = Text(e, "longDescription");
            o.Upnp_class = Text(e, "class") ?? "object.item.videoItem";
            o.Upnp_channelName = Text(e, "channelName");
            o.Upnp_channelNr = Text(e, "channelNr");
            o.Upnp_scheduledStartTime = ContentDirectory.ParseDate(Text(e, "scheduledStartTime"));
            o.Upnp_scheduledEndTime = ContentDirectory.ParseDate(Text(e, "scheduledEndTime"));
            o.Arib_objectType = ContentDirectory.ParseObjectType(Text(e, "objectType"));
            var genres = new List<string>();
            foreach (var g in e.Elements("genre"))
            {
                genres.Add(g.Value);
            }
            o.Upnp_genre = genres.Count == 0 ? null : new ReadOnlyCollection<string>(genres);
            var audio = new List<AribAudioComponentType>();
            foreach (var a in e.Elements("audioComponentType"))
            {
                audio.Add(new AribAudioComponentType(int.Parse(a.Value, CultureInfo.InvariantCulture)));
            }
            o.Arib_audioComponentType = audio.Count == 0 ? null : new ReadOnlyCollection<AribAudioComponentType>(audio);
            var video = new List<int>();
            foreach (var v in e.Elements("videoComponentType"))
            {
                video.Add(int.Parse(v.Value, CultureInfo.InvariantCulture));
            }
            o.Arib_videoComponentType = video.Count == 0 ? null : new ReadOnlyCollection<int>(video);
            var res = new Res();
            res.Value = Path.Combine(dir, Text(e, "file") ?? string.Empty);
            res.ProtocolInfo = Text(e, "protocolInfo");
            res.Duration = ContentDirectory.ParseDuration(Text(e, "duration"));
            res.ResumeMarker = ContentDirectory.ParseDuration(Text(e, "resumeMarker"));
            res.ParseProtocolInfo();
            res.Size = (ulong)FileSize(res.Value);
            o.Res = new ReadOnlyCollection<Res>(new List<Res> { res });
            return o;
        }

        private static long FileSize(string path)
        {
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        private static long TotalSize(XElement root, string dir)
        {
            long total = 0;
            foreach (var e in root.Elements("content"))
            {
                total += FileSize(Path.Combine(dir, Text(e, "file") ?? string.Empty));
            }
            return total;
        }

        #endregion

        /// <summary>Lists the titles. The local storage has one container, "17", that holds every title.</summary>
        public void GetChildren(string objectId, out ReadOnlyCollection<CdsContainer> containers, out ReadOnlyCollection<CdsObject> objects)
        {
            var list = new List<CdsObject>();
            if (objectId == "17")
            {
                lock (this.lockObj)
                {
                    var dir = this.LocalStorageDir;
                    foreach (var e in this.Load(dir).Elements("content"))
                    {
                        list.Add(ToObject(e, dir));
                    }
                }
            }
            containers = new ReadOnlyCollection<CdsContainer>(new List<CdsContainer>());
            objects = new ReadOnlyCollection<CdsObject>(list);
        }

        public long GetLocalContentsTotalSize()
        {
            lock (this.lockObj)
            {
                var dir = this.LocalStorageDir;
                return TotalSize(this.Load(dir), dir);
            }
        }

        public long GetLocalContentSize(CdsObject obj)
        {
            var dir = this.LocalStorageDir;
            return this.Read(obj, e => FileSize(Path.Combine(dir, Text(e, "file") ?? string.Empty)));
        }

        /// <summary>Total size of the titles kept in another storage folder.</summary>
        public long GetMergeLocalContentsTotalSize(string path)
        {
            if (!Directory.Exists(path))
            {
                throw new DMxInternalException(ErrNoEntry);
            }
            lock (this.lockObj)
            {
                return TotalSize(this.Load(path), path);
            }
        }

        public bool IsProtectedContetnt(CdsObject obj)
        {
            return this.Read(obj, e => (bool?)e.Element("protect") ?? false);
        }

        public void SetProtectInformation(CdsObject obj, bool isProtected)
        {
            this.Write(obj, e => e.SetElementValue("protect", isProtected));
        }

        public bool IsWatchLaterContent(CdsObject obj)
        {
            return this.Read(obj, e => (bool?)e.Element("watchLater") ?? false);
        }

        public void SetWatchLaterInformation(CdsObject obj, bool isWatchLater)
        {
            this.Write(obj, e => e.SetElementValue("watchLater", isWatchLater));
        }

        public int GetWatchCount(CdsObject obj)
        {
            return this.Read(obj, e => (int?)e.Element("watchCount") ?? 0);
        }

        public void SetWatchCount(CdsObject obj, int count)
        {
            this.Write(obj, e => e.SetElementValue("watchCount", count));
        }

        public void SetNewTitleName(CdsObject obj, string title)
        {
            this.Write(obj, e => e.SetElementValue("title", title));
            obj.Dc_title = title;
        }

        /// <summary>Until when the title may be watched (DateTime.MinValue when no period was granted).</summary>
        public DateTime GetValidPeriod(CdsObject obj)
        {
            return this.Read(obj, e => ContentDirectory.ParseDate(Text(e, "validPeriod")) ?? DateTime.MinValue);
        }

        /// <summary>The titles whose valid period ends within life from now.</summary>
        public ReadOnlyCollection<CdsObject> GetNearEexpirationContents(TimeSpan life)
        {
            var list = new List<CdsObject>();
            var limit = DateTime.Now + life;
            lock (this.lockObj)
            {
                var dir = this.LocalStorageDir;
                foreach (var e in this.Load(dir).Elements("content"))
                {
                    var period = ContentDirectory.ParseDate(Text(e, "validPeriod")) ?? DateTime.MinValue;
                    if (period < limit)
                    {
                        list.Add(ToObject(e, dir));
                    }
                }
            }
            return new ReadOnlyCollection<CdsObject>(list);
        }

        /// <summary>Extending a valid period needs the licence server, which always refuses.</summary>
        public IAsyncResult BeginUpdateValidPeriod(CdsObject obj, ProxyInfo proxy, AsyncCallback callback, object state, out IAsyncMonitor monitor)
        {
            return KeyServer.BeginRefused(callback, state, out monitor);
        }

        public void EndUpdateValidPeriod(IAsyncResult ar)
        {
            AsyncOperation.End(ar);
        }

        public bool HasParsedLocalContentInfo(CdsObject obj)
        {
            return this.Read(obj, e => (bool?)e.Element("parsed") ?? false);
        }

        /// <summary>Checks that the title's file is there and records that it was parsed.</summary>
        public void ParseLocalContent(CdsObject obj, bool force)
        {
            var dir = this.LocalStorageDir;
            this.Write(obj, e =>
            {
                if (!File.Exists(Path.Combine(dir, Text(e, "file") ?? string.Empty)))
                {
                    throw new DMxInternalException(ErrNoEntry);
                }
                e.SetElementValue("parsed", true);
            });
        }

        /// <summary>Deletes titles (their files and entries); a protected title is not deleted.</summary>
        public IAsyncResult BeginDeleteCdsObjects(IList<string> objectIds, ProxyInfo proxy, AsyncCallback callback, object state, out IAsyncMonitor monitor)
        {
            var ids = new List<string>(objectIds);
            return AsyncOperation.Start(op =>
            {
                lock (this.lockObj)
                {
                    var dir = this.LocalStorageDir;
                    var root = this.Load(dir);
                    int done = 0;
                    foreach (var id in ids)
                    {
                        op.ThrowIfCancelled();
                        foreach (var e in new List<XElement>(root.Elements("content")))
                        {
                            if ((string)e.Attribute("id") != id)
                            {
                                continue;
                            }
                            if ((bool?)e.Element("protect") ?? false)
                            {
                                throw new DMxInternalException("DMX_Err:0xD.");
                            }
                            var file = Path.Combine(dir, Text(e, "file") ?? string.Empty);
                            if (File.Exists(file))
                            {
                                File.Delete(file);
                            }
                            e.Remove();
                            this.Save(dir, root);
                        }
                        op.Report(++done * 100 / ids.Count);
                    }
                }
                return null;
            }, callback, state, out monitor);
        }

        public void EndDeleteCdsObjects(IAsyncResult ar)
        {
            AsyncOperation.End(ar);
        }

        /// <summary>Thumbnails are made by decoding the title, which needs its content key: never held here.</summary>
        public IAsyncResult BeginCreateThumbnail(CdsObject obj, TimeSpan interval, AsyncCallback callback, object state, out IAsyncMonitor monitor)
        {
            return KeyServer.BeginRefused(callback, state, out monitor);
        }

        public void EndCreateThumbnail(IAsyncResult ar)
        {
            AsyncOperation.End(ar);
        }

        public bool HasCompletedCreateThumbnails(CdsObject obj)
        {
            return obj != null && obj.Thumbnails != null && obj.Thumbnails.Count > 0;
        }

        /// <summary>Moves every title into a new storage folder and makes it the storage folder.</summary>
        public IAsyncResult BeginSetLocalStorageDir(string directory, AsyncCallback callback, object state, out IAsyncMonitor monitor)
        {
            return AsyncOperation.Start(op =>
            {
                lock (this.lockObj)
                {
                    var from = this.LocalStorageDir;
                    if (!string.Equals(Path.GetFullPath(from), Path.GetFullPath(directory), StringComparison.OrdinalIgnoreCase))
                    {
                        this.MoveContents(op, from, directory, true);
                    }
                    Directory.CreateDirectory(SdkData.Folder);
                    File.WriteAllText(Path.Combine(SdkData.Folder, SettingFileName), directory);
                }
                return null;
            }, callback, state, out monitor);
        }

        public void EndSetLocalStorageDir(IAsyncResult ar)
        {
            AsyncOperation.End(ar);
        }

        /// <summary>Copies the titles of another storage folder into the storage folder.</summary>
        public IAsyncResult BeginMergeLocalStorageDir(string directory, AsyncCallback callback, object state, out IAsyncMonitor monitor)
        {
            return AsyncOperation.Start(op =>
            {
                lock (this.lockObj)
                {
                    if (!Directory.Exists(directory))
                    {
                        throw new DMxInternalException(ErrNoEntry);
                    }
                    this.MoveContents(op, directory, this.LocalStorageDir, false);
                }
                return null;
            }, callback, state, out monitor);
        }

        public void EndMergeLocalStorageDir(IAsyncResult ar)
        {
            AsyncOperation.End(ar);
        }

        private void MoveContents(AsyncOperation op, string from, string to, bool move)
        {
            Directory.CreateDirectory(to);
            var source = this.Load(from);
            var target = this.Load(to);
            var entries = new List<XElement>(source.Elements("content"));
            int done = 0;
            foreach (var e in entries)
            {
                op.ThrowIfCancelled();
                var file = Text(e, "file") ?? string.Empty;
                var src = Path.Combine(from, file);
                var dst = Path.Combine(to, file);
                if (File.Exists(src) && !File.Exists(dst))
                {
                    if (move)
                    {
                        File.Move(src, dst);
                    }
                    else
                    {
                        File.Copy(src, dst);
                    }
                }
                var copy = new XElement(e);
                foreach (var old in new List<XElement>(target.Elements("content")))
                {
                    if ((string)old.Attribute("id") == (string)e.Attribute("id"))
                    {
                        old.Remove();
                    }
                }
                target.Add(copy);
                this.Save(to, target);
                if (move)
                {
                    e.Remove();
                    this.Save(from, source);
                }
                op.Report(++done * 100 / entries.Count);
            }
        }
    }
}
