/*
 * Groups video records by a keyword derived from each title and builds the flat list that the list
 * view shows: a generated header row followed by its child rows for each group of two or more, and
 * a single Normal row for each one-record group. GroupByKeywords fills mGroupMap from mRecordList,
 * and then CreateRealGroupDataSource, SortBy or FilterBy rebuilds mVideoListDataSource from that
 * map. Each rebuild creates fresh header records with totals over their group and copies IsExpaned
 * over from the matching header of the previous list. Child visibility follows the header's expand
 * state through OnIsExpandPropertyChanged and SetChildExpaned, which reach the same record
 * instances held in mGroupMap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using Obrinix.Presentation.ComDef;
using System.Windows;
using Obrinix.Presentation.UISharedControl;
using System.Windows.Controls;

namespace Obrinix.Presentation.VideoPlugin
{
    public class VideoListGroupDataSource
    {
        /// <summary>
        /// Copy of the records passed to the constructor, made once there, so later changes to that
        /// ObservableCollection are not seen here. GroupByKeywords reads this list, but FilterBy
        /// does not.
        /// </summary>
        public List<ObrinixRecord>                          mRecordList;
        /// <summary>
        /// Flat display list of Header, Child and Normal rows. Every rebuild replaces this field
        /// with a new collection, so a caller holding the old instance keeps the old rows.
        /// </summary>
        public ObservableCollection<ObrinixRecord>          mVideoListDataSource = new ObservableCollection<ObrinixRecord>();
        /// <summary>
        /// Maps a group keyword to its member records in display order. Children in the flat list
        /// are these same instances, so visibility set through the map shows up in the list.
        /// </summary>
        private Dictionary<string, ObservableCollection<ObrinixRecord>> mGroupMap = new Dictionary<string,ObservableCollection<ObrinixRecord>>();
        private OBRINIXListView hostView;
        /// <summary>
        /// Calls Keyword.Initialize before any keyword is made. GroupByKeywords must be called
        /// before any method that reads mGroupMap.
        /// </summary>
        public VideoListGroupDataSource(OBRINIXListView commonView, ObservableCollection<ObrinixRecord> obrinixRecordList)
        {
            Keyword.Initialize();
            this.hostView = commonView;
            this.mRecordList = obrinixRecordList.ToList();
        }

        /// <summary>
        /// Overwrites every record's KeywordForGroup, including values that were already set.
        /// </summary>
        private void SetKeywordsForGroup()
        {
            foreach (ObrinixRecord obrinixRecord in mRecordList)
            {
                // 生成 group key word.
                obrinixRecord.KeywordForGroup = Keyword.MakeKeyword(obrinixRecord.Title);
            }

        }

        //更新无类型的项，保持与有类型的项同步
        public void RefreshKeywordsForGroup()
        {
            // Fills in a keyword only where KeywordForGroup is null or empty and keeps existing
            // ones. It does not regroup, so GroupByKeywords or FilterBy must follow before
            // mGroupMap reflects the change.
            foreach (ObrinixRecord obrinixRecord in mRecordList)
            {
                // 生成 group key word.
                if (string.IsNullOrEmpty(obrinixRecord.KeywordForGroup))
                {
                    obrinixRecord.KeywordForGroup = Keyword.MakeKeyword(obrinixRecord.Title);
                }
            }            
        }

        /// <summary>
        /// Recomputes all keywords and rebuilds mGroupMap, but leaves mVideoListDataSource
        /// unchanged until CreateRealGroupDataSource is called.
        /// </summary>
        public void GroupByKeywords()
        {
            SetKeywordsForGroup();

            // LINQ grouping keeps groups in the order their keyword first appears in mRecordList,
            // and members in their original order.
            var filterResult =
                from obrinixRecod in mRecordList
                group obrinixRecod by obrinixRecod.KeywordForGroup into vidoeGroup
                select new { groupKeyWord = vidoeGroup.Key, groups = vidoeGroup };

            // Earlier groups are dropped so that keys from titles that no longer exist do not
            // remain.
            mGroupMap.Clear();
            foreach (var item in filterResult)
            {
                // Group keys are distinct, so Add does not collide, but a null keyword from
                // Keyword.MakeKeyword would make Add throw ArgumentNullException.
                mGroupMap.Add(item.groupKeyWord, new ObservableCollection<ObrinixRecord>(item.groups.ToList()));
            }
                
        }


        /// <summary>
        /// Returns the group's total size as display text from FileSizeUtility.SizeToString.
        /// GetGroupSize computes the same sum as a number for sorting.
        /// </summary>
        private string GetGroupContainerSize(ObservableCollection<ObrinixRecord> videoGroup)
        {
            double size = 0.0;

            foreach (ObrinixRecord oneRecord in videoGroup)
            {
                // Skips null entries, records still recording and records without containerSize.
                // For example, sizes 1.0+0.2 and 2.0+0, plus a third record that is still
                // recording, add up to 3.2.
                if (oneRecord != null && 
                    oneRecord.Record.recordingFlag != (int)Obrinix.Common.RecordingFlag.ON && 
                    oneRecord.Record.containerSize != null)
                {
                    size += oneRecord.Record.containerSize.main + oneRecord.Record.containerSize.mobile;
                }
            }

            return FileSizeUtility.SizeToString(size); 
        }

        /// <summary>
        /// Same filter and sum as GetGroupContainerSize, kept as a double so group comparers can
        /// use it as GroupSize.
        /// </summary>
        private double GetGroupSize(ObservableCollection<ObrinixRecord> videoGroup)
        {
            double size = 0.0;
            foreach (ObrinixRecord oneRecord in videoGroup)
            {
                if (oneRecord != null && 
                    oneRecord.Record.recordingFlag != (int)Obrinix.Common.RecordingFlag.ON && 
                    oneRecord.Record.containerSize != null)
                {
                    size += oneRecord.Record.containerSize.main + oneRecord.Record.containerSize.mobile;
                }
            }
            return size;
        }
        /// <summary>
        /// Sums durations with the same filter as the size methods, so a record without
        /// containerSize adds no time. For example, 600 and 1200 give 1800 before
        /// VideoPluginView.GenerateDuration formats it.
        /// </summary>
        private string GetGroupDuration(ObservableCollection<ObrinixRecord> videoGroup)
        {
            string duration = string.Empty;
            int nDuration = 0;
            for (int i = 0; i < videoGroup.Count; ++i)
            {
                ObrinixRecord obrinixRecord = videoGroup[i];

                if (obrinixRecord != null && 
                    obrinixRecord.Record.recordingFlag != (int)Obrinix.Common.RecordingFlag.ON && 
                    obrinixRecord.Record.containerSize != null)
                {
                    nDuration += obrinixRecord.Record.duration;
                }
            }

            duration = VideoPluginView.GenerateDuration(nDuration);

            return duration;
        }

        /// <summary>
        /// Builds a "yyyy/MM/dd ~ yyyy/MM/dd" range over the group's start times. Indexing [0]
        /// needs a non-empty group, which CreateGroupHeader guarantees by being called only for
        /// groups of two or more.
        /// </summary>
        private string GetGroupStartDateTime(ObservableCollection<ObrinixRecord> videoGroup)
        {
            string startDateTime = string.Empty;
            ObrinixRecord obrinixRecord = videoGroup[0];
            // A null first record yields an empty range even if later records exist.
            if (obrinixRecord == null)
            {
                return startDateTime;
            }
            DateTime newestDT = OBRINIXTool.ConvertToDateTime(obrinixRecord.Record.startDateTime);
            DateTime earlistDT = OBRINIXTool.ConvertToDateTime(obrinixRecord.Record.startDateTime);          
 
            for (int i = 1; i < videoGroup.Count; ++i)
            {
                ObrinixRecord oneRecord = videoGroup[i];
                if (oneRecord != null)
                {
                    DateTime nowDT = OBRINIXTool.ConvertToDateTime(oneRecord.Record.startDateTime);
                    // After the loop newestDT holds the earliest start and earlistDT holds the
                    // latest, so the text reads from oldest to newest.
                    if (DateTime.Compare(newestDT, nowDT) > 0)
                    {
                        newestDT = nowDT;
                    }
                    if (DateTime.Compare(earlistDT, nowDT) < 0)
                    {
                        earlistDT = nowDT;
                    }
                }
            }

            // For example, starts on 2 March and 15 January of one year print as that year's
            // /01/15 ~ /03/02.
            startDateTime = string.Format("{0}/{1}/{2} ~ {3}/{4}/{5}", 
                newestDT.Year, newestDT.ToString("MM"), newestDT.ToString("dd"),
                earlistDT.Year, earlistDT.ToString("MM"), earlistDT.ToString("dd"));

            return startDateTime;
        }

        /// <summary>
        /// Sorts a copy of the group by start time, newest first, and copies the first record's
        /// start time and duration onto the header for the group-level comparers. The group itself
        /// is left in its order.
        /// </summary>
        private void GetGroupNewestRecordInfo(ObservableCollection<ObrinixRecord> videoGroup, ref ObrinixRecord record)
        {
            IComparer<ObrinixRecord> cmpInstance = ObrinixVideoListViewSortCustomCompareFactory.GetCompareT(SortKey.StartDateTime, ListSortDirection.Descending);
            List<ObrinixRecord> list = videoGroup.ToList();
            list.Sort(cmpInstance);

            record.GroupNewestStartDateTime = list[0].Record.startDateTime;
            record.GroupNewestDuration = list[0].Record.duration;
        }

        /// <summary>
        /// Collapsed unless at least one record shows its new image, in which case the header shows
        /// it too.
        /// </summary>
        private Visibility GetGroupHeaderNewImageVisibility(ObservableCollection<ObrinixRecord> videoGroup)
        {
            Visibility imageVisibility = Visibility.Collapsed;
            for (int i = 0; i < videoGroup.Count; ++i)
            {
                ObrinixRecord record = videoGroup[i];
                if (record != null && record.NewImageVisibility == Visibility.Visible)
                {
                    imageVisibility = Visibility.Visible;
                }
            }

            return imageVisibility;
        }

        /// <summary>
        /// Takes the DataType of the first record whose device counts as connected. The result is
        /// UNKNOWN when none does.
        /// </summary>
        private DataSource GetGroupDataSource(ObservableCollection<ObrinixRecord> videoGroup)
        {
            DataSource dataSource = DataSource.UNKNOWN;            
            for (int i = 0; i < videoGroup.Count; ++i)
            {
                ObrinixRecord record = videoGroup[i];
                if (ObrinixRecord.IsDeviceConnected(record))
                {
                    dataSource = record.DataType;
                    break;
                }
            }

            return dataSource;
        }

        /// <summary>
        /// Builds a header from the group's first record and a blank Record, then overwrites its
        /// fields with totals over the group. The DataType given to the constructor is replaced by
        /// GetGroupDataSource.
        /// </summary>
        private ObrinixRecord CreateGroupHeader(ObservableCollection<ObrinixRecord> videoGroup)
        {
            ObrinixRecord groupHeader = new ObrinixRecord(videoGroup[0], new Common.Record(), DataSource.INTERNAL);
            // The handler is subscribed before the header is returned, so any
            // IsExpandPropertyChanged the header raises later reaches SetChildExpaned for its
            // keyword.
            groupHeader.IsExpandPropertyChanged += OnIsExpandPropertyChanged;
            groupHeader.KeywordForGroup = videoGroup[0].KeywordForGroup;
            // For example, keyword "ABC" with 3 records gives the title "ABC    【全 3 本】".
            groupHeader.Title = string.Format("{0}    【全 {1} 本】", groupHeader.KeywordForGroup, videoGroup.Count);
            groupHeader.ContainerSize = GetGroupContainerSize(videoGroup);
            groupHeader.GroupSize = GetGroupSize(videoGroup);
            groupHeader.Duration = GetGroupDuration(videoGroup);
            groupHeader.StartDateTime = GetGroupStartDateTime(videoGroup);   
            groupHeader.NewImageVisibility = GetGroupHeaderNewImageVisibility(videoGroup);
            groupHeader.GenreColor = videoGroup[0].GenreColor;
            groupHeader.GenreHoverColor = videoGroup[0].GenreHoverColor;
            groupHeader.DataType = GetGroupDataSource(videoGroup);
            // Must come after the other totals, since it sets GroupNewestStartDateTime and
            // GroupNewestDuration, which SortByHeader's group comparer reads.
            GetGroupNewestRecordInfo(videoGroup, ref groupHeader);

            return groupHeader;
        }

        // 主要是用于数据源改变后，这个函数只改变组头的颜色
        public void UpdateGroupGenreColor()
        {
            // Only header colours are updated here; Child and Normal rows keep their own values.
            foreach (ObrinixRecord oneRecord in mVideoListDataSource)
            {
                if(oneRecord.ItemType == VideoItemType.Header)
                {
                    // Uses the first record of the group in its current order, so colours can
                    // change after a sort reorders the group. A header whose keyword is missing
                    // from mGroupMap throws KeyNotFoundException.
                    oneRecord.GenreColor = mGroupMap[oneRecord.KeywordForGroup][0].GenreColor;
                    oneRecord.GenreHoverColor = mGroupMap[oneRecord.KeywordForGroup][0].GenreHoverColor;
                }
            }
        }

        /// <summary>
        /// Senders that are not ObrinixRecord are ignored.
        /// </summary>
        private void OnIsExpandPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ObrinixRecord record = sender as ObrinixRecord;
            if (record != null)
            {
                SetChildExpaned(record.KeywordForGroup, record.IsExpaned);
            }
        }

        /// <summary>
        /// Walks mGroupMap in its enumeration order without sorting, so the groups appear as
        /// grouped or filtered. Empty groups add nothing.
        /// </summary>
        public void CreateRealGroupDataSource()
        {
            ObservableCollection<ObrinixRecord> realGroupList = new ObservableCollection<ObrinixRecord>();
            // Values are not replaced in this loop, so enumerating the dictionary directly is
            // allowed here.
            foreach (var pair in mGroupMap)
            {
                if (pair.Value.Count > 1)
                {
                    ObrinixRecord groupHeader = CreateGroupHeader(pair.Value);
                    groupHeader.ItemType = VideoItemType.Header;
                    realGroupList.Add(groupHeader);
                    foreach (ObrinixRecord record in pair.Value)
                    {
                        record.ItemType = VideoItemType.Child;
                        // Children start collapsed; the expand state copied below decides whether
                        // they are shown.
                        record.ItemVisibility = Visibility.Collapsed;
                        realGroupList.Add(record);
                    }
                }
                else if (pair.Value.Count == 1)
                {
                    // Single records get no header, and their GroupSize and GroupNewest fields are
                    // left as they were.
                    pair.Value[0].ItemType = VideoItemType.Normal;
                    realGroupList.Add(pair.Value[0]);            
                }
            }

            // 保存展开状态
            foreach (ObrinixRecord record in realGroupList)
            {
                // Matches headers by keyword against the list being replaced, so a group keeps its
                // expanded state across rebuilds. New groups keep the header's default.
                if (record != null && record.ItemType == VideoItemType.Header)
                {
                    ObrinixRecord srcRecord = mVideoListDataSource.FirstOrDefault(c => c.ItemType == VideoItemType.Header && c.KeywordForGroup == record.KeywordForGroup);
                    if (srcRecord != null)
                    {
                        record.IsExpaned = srcRecord.IsExpaned;                       
                    }
                }
            }

            // Assigned last so that the lookup above still reads the previous list.
            mVideoListDataSource = realGroupList;
        }
        
        /// <summary>
        /// Shows or hides every record of the keyword's group, whatever its ItemType. An unknown
        /// key throws KeyNotFoundException.
        /// </summary>
        public void SetChildExpaned(string strKey, bool bIsExpaned)
        {
            if (bIsExpaned == true)
            {
                foreach (ObrinixRecord childRecord in mGroupMap[strKey])
                {
                    childRecord.ItemVisibility = Visibility.Visible;
                }
            }
            else
            {
                foreach (ObrinixRecord childRecord in mGroupMap[strKey])
                {
                    childRecord.ItemVisibility = Visibility.Collapsed;
                }
            }
        }
        
        /// <summary>
        /// Keys that compare whole groups go to SortByHeader, which reorders the groups themselves.
        /// All other keys, including unlisted ones, only sort inside each group and keep the group
        /// order.
        /// </summary>
        public void SortBy(SortKey sortKey, ListSortDirection direction)
        {
            // SortBy and FilterBy take this lock around their rebuilds; the other methods here do
            // not.
            lock (mGroupMap)
            {
                switch (sortKey)
                {
                    case SortKey.Title:
                    case SortKey.StartDateTime:
                    case SortKey.Duraiton:
                    case SortKey.Size:
                    case SortKey.Genre:
                    case SortKey.DeviceProduct:
                        SortByHeader(sortKey, direction);
                        break;
                    case SortKey.NOTUSE:
                    case SortKey.Image:
                    case SortKey.Protect:
                    case SortKey.DeviceName:
                    case SortKey.ChannelName:
                    case SortKey.Category:
                        SortByNormalItem(sortKey, direction);
                        break;
                    default:
                        SortByNormalItem(sortKey, direction);
                        break;
                }

            }
        }

        /// <summary>
        /// Sorts children inside each group with the record comparer, then orders headers and
        /// single records together with the group comparer and puts each header's children right
        /// after it.
        /// </summary>
        private void SortByHeader(SortKey sortKey, ListSortDirection direction)
        {
            IComparer<ObrinixRecord> cmpGroupInstance = ObrinixVideoListViewSortCustomCompareFactory.GetCompareTForGroup(sortKey, direction);
            IComparer<ObrinixRecord> cmpNormalInstance = ObrinixVideoListViewSortCustomCompareFactory.GetCompareT(sortKey, direction);
            ObservableCollection<ObrinixRecord> tempList = new ObservableCollection<ObrinixRecord>();
            List<ObrinixRecord> sortList = new List<ObrinixRecord>();

            // Keys are copied because the loop assigns new collections into mGroupMap, and that
            // would invalidate an enumerator over the dictionary itself.
            List<string> orderList = mGroupMap.Keys.ToList();
            // 整理分组，并对分组中的项目进行排序
            for (int i = 0; i < orderList.Count; ++i)
            {
                string oneOrderListElement = orderList[i];
                if (mGroupMap[oneOrderListElement].Count > 1)
                {
                    List<ObrinixRecord> tempGroupList = mGroupMap[oneOrderListElement].ToList();
                    // The sorted group replaces the map entry, so later reads of mGroupMap, such
                    // as UpdateGroupGenreColor, see this order.
                    tempGroupList.Sort(cmpNormalInstance);
                    mGroupMap[oneOrderListElement] = new ObservableCollection<ObrinixRecord>(tempGroupList);
                    ObrinixRecord headerRecord = CreateGroupHeader(mGroupMap[oneOrderListElement]);
                    headerRecord.ItemType = VideoItemType.Header;
                    sortList.Add(headerRecord);
                }
                else if (mGroupMap[oneOrderListElement].Count == 1)
                {
                    mGroupMap[oneOrderListElement][0].ItemType = VideoItemType.Normal;
                    // A single record fills the same group fields that a header gets, so the group
                    // comparer can rank it against headers. For example, main 1.5 and mobile 0.5
                    // give a GroupSize of 2.0, and a missing containerSize gives 0.0.
                    if (null != mGroupMap[oneOrderListElement][0].Record)
                    {
                        mGroupMap[oneOrderListElement][0].GroupSize = (null != mGroupMap[oneOrderListElement][0].Record.containerSize) ? mGroupMap[oneOrderListElement][0].Record.containerSize.main + mGroupMap[oneOrderListElement][0].Record.containerSize.mobile : 0.0;
                        mGroupMap[oneOrderListElement][0].GroupNewestStartDateTime = mGroupMap[oneOrderListElement][0].Record.startDateTime;
                        mGroupMap[oneOrderListElement][0].GroupNewestDuration = mGroupMap[oneOrderListElement][0].Record.duration;
                    }
                    sortList.Add(mGroupMap[oneOrderListElement][0]);
                }
            }
            // Only headers and single records are in sortList at this point; children are added
            // after this sort so that they stay with their header.
            sortList.Sort(cmpGroupInstance); // 对各分组进行排序
            for (int i = 0; i < sortList.Count; ++i)
            {
                ObrinixRecord record = sortList[i];

                tempList.Add(record);
                // Single records have a group count of 1, so they add no children.
                if (mGroupMap[record.KeywordForGroup].Count > 1)
                {
                    for (int j = 0; j < mGroupMap[record.KeywordForGroup].Count; ++j)
                    {
                        ObrinixRecord childRecord = mGroupMap[record.KeywordForGroup][j];
                        childRecord.ItemType = VideoItemType.Child;
                        childRecord.ItemVisibility = Visibility.Collapsed;
                        tempList.Add(childRecord);
                    }
                }
            }

            // 刷新组头展开状态
            foreach (ObrinixRecord record in tempList)
            {
                // Same expand-state transfer as in CreateRealGroupDataSource, read from the list
                // this call replaces.
                if (record != null && record.ItemType == VideoItemType.Header)
                {
                    ObrinixRecord srcRecord = mVideoListDataSource.FirstOrDefault(c => c.ItemType == VideoItemType.Header && c.KeywordForGroup == record.KeywordForGroup);
                    if (srcRecord != null)
                    {
                        record.IsExpaned = srcRecord.IsExpaned;
                    }
                }
            }

            mVideoListDataSource = tempList;
        }

        /// <summary>
        /// Group order is mGroupMap's key order; only the members inside each group are sorted with
        /// the record comparer. Headers are rebuilt, so their totals and colours follow the new
        /// member order.
        /// </summary>
        private void SortByNormalItem(SortKey sortKey, ListSortDirection direction)
        {            
            IComparer<ObrinixRecord> cmpNormalInstance = ObrinixVideoListViewSortCustomCompareFactory.GetCompareT(sortKey, direction);
            ObservableCollection<ObrinixRecord> tempList = new ObservableCollection<ObrinixRecord>();

            // Copied for the same reason as in SortByHeader: the loop replaces values in
            // mGroupMap.
            List<string> orderList = mGroupMap.Keys.ToList();
            // 整理分组，并对分组中的项目进行排序
            for (int i = 0; i < orderList.Count; ++i)
            {
                string oneOrderListElement = orderList[i];
                if (mGroupMap[oneOrderListElement].Count > 1)
                {
                    List<ObrinixRecord> tempGroupList = mGroupMap[oneOrderListElement].ToList();
                    tempGroupList.Sort(cmpNormalInstance);
                    mGroupMap[oneOrderListElement] = new ObservableCollection<ObrinixRecord>(tempGroupList);
                    ObrinixRecord headerRecord = CreateGroupHeader(mGroupMap[oneOrderListElement]);
                    headerRecord.ItemType = VideoItemType.Header;
                    tempList.Add(headerRecord);
                    foreach (ObrinixRecord record in mGroupMap[oneOrderListElement])
                    {
                        record.ItemType = VideoItemType.Child;
                        record.ItemVisibility = Visibility.Collapsed;
                        tempList.Add(record);
                    }
                }
                else if (mGroupMap[oneOrderListElement].Count == 1)
                {
                    mGroupMap[oneOrderListElement][0].ItemType = VideoItemType.Normal;
                    if (null != mGroupMap[oneOrderListElement][0].Record)
                    {
                        mGroupMap[oneOrderListElement][0].GroupSize = (null != mGroupMap[oneOrderListElement][0].Record.containerSize) ? mGroupMap[oneOrderListElement][0].Record.containerSize.main + mGroupMap[oneOrderListElement][0].Record.containerSize.mobile : 0.0;
                        mGroupMap[oneOrderListElement][0].GroupNewestStartDateTime = mGroupMap[oneOrderListElement][0].Record.startDateTime;
                        mGroupMap[oneOrderListElement][0].GroupNewestDuration = mGroupMap[oneOrderListElement][0].Record.duration;
                    }
                    tempList.Add(mGroupMap[oneOrderListElement][0]);
                }
            }

            // 刷新组头展开状态
            foreach (ObrinixRecord record in tempList)
            {
                if (record != null && record.ItemType == VideoItemType.Header)
                {
                    ObrinixRecord srcRecord = mVideoListDataSource.FirstOrDefault(c => c.ItemType == VideoItemType.Header && c.KeywordForGroup == record.KeywordForGroup);
                    if (srcRecord != null)
                    {
                        record.IsExpaned = srcRecord.IsExpaned;                       
                    }
                }
            }

            mVideoListDataSource = tempList;
        }

        /// <summary>
        /// Rebuilds the groups from recList alone, using each record's existing KeywordForGroup
        /// without recomputing it, so keywords must already be set. mRecordList is left unchanged.
        /// </summary>
        public void FilterBy(ObservableCollection<ObrinixRecord> recList)
        {                         
            lock (mGroupMap)
            {
                // A record whose KeywordForGroup is null forms a null-key group, and ContainsKey
                // below throws ArgumentNullException for it.
                var filterResult =
                    from obrinixRecod in recList
                    group obrinixRecod by obrinixRecod.KeywordForGroup into vidoeGroup
                    select new { groupKeyWord = vidoeGroup.Key, groups = vidoeGroup };

                // After this, mGroupMap holds only groups present in recList, so sorts and expand
                // calls work on the filtered set.
                mGroupMap.Clear();
                foreach (var item in filterResult)
                {
                    if (!mGroupMap.ContainsKey(item.groupKeyWord))
                    {
                        mGroupMap.Add(item.groupKeyWord, new ObservableCollection<ObrinixRecord>(item.groups.ToList()));
                    }
                    else
                    {
                        mGroupMap[item.groupKeyWord] = new ObservableCollection<ObrinixRecord>(item.groups.ToList());
                    }
                    
                }

                // Called while the lock is still held, so the display list is rebuilt from the
                // filtered map before a SortBy can run.
                CreateRealGroupDataSource();
            }
        }

        /// <summary>
        /// Recomputes each header's DataType from its group's connected records without rebuilding
        /// the list.
        /// </summary>
        public void UpdateHeaderDataType()
        {
            foreach (ObrinixRecord oneRec in mVideoListDataSource)
            {
                if (oneRec.ItemType == VideoItemType.Header)
                {
                    oneRec.DataType = GetGroupDataSource(mGroupMap[oneRec.KeywordForGroup]);
                }
            }
        }

        /// <summary>
        /// Returns the live collection stored in the map, not a copy. A later sort or filter
        /// replaces that entry, so a collection returned earlier no longer tracks mGroupMap. An
        /// unknown keyword throws KeyNotFoundException.
        /// </summary>
        public ObservableCollection<ObrinixRecord> GetRecordsFromKeyword(string keyword)
        {            
            return mGroupMap[keyword];
        }
    }
}
