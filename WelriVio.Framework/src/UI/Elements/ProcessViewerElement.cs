/*
 * Backs a UI element that shows a process as a sequence of stages, where each stage is one record
 * of an array bound to the page's record. OnInitialize resolves the process viewer metadata and
 * creates empty collections. LoadData fetches the stage records into Records and builds
 * ContentPageData for the active stage. GetStages turns Records into indexed stage ids and names
 * and finds the active index. LoadStage switches ContentPageData, and the page data of every child
 * group and list, to a chosen stage. The calls must run in that order, because each one reads
 * collections filled by the one before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.Database;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Elements.Lists;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Elements
{
    public class ProcessViewerElement : ElementBase
    {
        private readonly IMetadata _metadata;
        private readonly IDataHandler _dataHandler;
        private readonly ILogger _logger;

        public IMetadata Metadata => _metadata;
        public IDataHandler DataHandler => _dataHandler;
        public ILogger Logger => _logger;

        public ArrayDataSource ArrayDataSource { get; set; }
        public CpiArray Array { get; set; }
        public PageData ContentPageData { get; set; }
        public int StageIndex { get; set; }
        public List<KeyValuePair<int, string>> StageNames { get; set; }
        public List<KeyValuePair<int, string>> StageIds { get; set; }
        public List<EntityRecord> Records { get; set; }
        public List<ListElement> Lists { get; set; }
        public List<Groups.GroupElement> Groups { get; set; }
        public IElementCreator ElementCreator { get; set; }
        public string BindingProperty { get; set; }
        protected override BindingType BindingPropertyType => BindingType.Reference;
        
        /// <summary>
        /// LoadData sets this to false while it fetches and back to true at the end.
        /// </summary>
        private bool _dataLoaded = true;
        public bool DataLoaded
        {
            get => _dataLoaded;
            set => SetProperty(ref _dataLoaded, value);
        }

        public CpiProcessViewer ProcessViewer { get; set; }
        public ProcessViewerElement(IMetadata metadata, ILogger logger, IDataHandler dataHandler)
        {
            _metadata = metadata;
            _logger = logger;
            _dataHandler = dataHandler;
        }

        /// <summary>
        /// Returns false, failing initialization, when the projection has no process viewer
        /// matching the content. The stage collections start empty here so the load methods can
        /// append to them.
        /// </summary>
        protected override bool OnInitialize()
        {
            ProcessViewer = Metadata.FindProcessViewer(ProjectionName, Content.ProcessViewer);
            Records = new List<EntityRecord>();
            StageIds = new List<KeyValuePair<int, string>>();
            StageNames = new List<KeyValuePair<int, string>>();
            Groups = new List<Groups.GroupElement>();
            Lists = new List<ListElement>();
            
            return ProcessViewer != null;
        }

        protected override bool OnLoad()
        {
            return true;
        }

        /// <summary>
        /// Replaces the viewer's content and stores the binding property that LoadData uses to pick
        /// the stage array from the page record.
        /// </summary>
        public void AddContent(CpiElementContent content)
        {
            ProcessViewer.Content = content.Content;
            BindingProperty = content.Binding.Property;
        }

        public async Task LoadData()
        {
            DataLoaded = false;
            if (this.Array != null)
            {
                // A set collects the mapped attribute names, so a name used by several mappings is
                // selected only once.
                var properties = new HashSet<string>();
                foreach (var pr in this.Array.Mapping)
                {
                    properties.Add(pr.Value);
                }

                var datasource = EntityDataSource.FromEntity(PageData.DataSource.Metadata,
                    PageData.DataSource.ProjectionName, PageData.DataSource.EntityName);


                var query = new EntityQuery(datasource) { SelectAttributes = properties.ToArray() };

                if (PageData.Filter != null)
                {
                    PageData.Filter.Apply(query);
                }
                var recordData = new RecordData(this._logger, this._metadata, this._dataHandler);
                // The first matching record is loaded into a local RecordData and then reloaded
                // through the same query. Neither result is kept on the element; the array source
                // below is taken from PageData's default record instead.
                var result = await _dataHandler.GetRecordsAsync(query, default);


                // load record data
                recordData.LoadRecord(this.ProjectionName, result.Records.FirstOrDefault());

                // Load record data
                await recordData.LoadRecordAsync(query, false, false);

                // A null result keeps any ArrayDataSource assigned earlier, so the stage query
                // below can still run.
                var arraydatasource =
                    PageData.DataSource.SelectArray(PageData.DefaultViewData.Record.GetRemoteRow(), this.BindingProperty);
                if (arraydatasource != null)
                {
                    this.ArrayDataSource = arraydatasource;
                }
            }

            if (this.ArrayDataSource != null)
            {
                var stageQuery = new EntityQuery(this.ArrayDataSource);

                var recordResult = await _dataHandler.GetRecordsAsync(stageQuery, default);
                // Records is appended to, never cleared, so every call adds the fetched stage
                // records again.
                foreach (var record in recordResult.Records)
                {
                    Records.Add(record);
                    IMetaDataMember statemember = _metadata.MetaModel.GetTable(record.Row.TableName)?
                        .FindMemberByPropertyName("StageId");
                    if (statemember != null)
                    {
                        // If several records carry the active stage id, the last one becomes
                        // ContentPageData.
                        if (record.Row.GetMemberValue(statemember).ToString() == this.ProcessViewer.ActiveStage)
                        {
                            PageData pageData = new PageData(new RecordData(this._logger, this._metadata, this._dataHandler));
                            pageData.DefaultViewData.Record.LoadRecord(this.ProjectionName, record);
                            ContentPageData = pageData;
                        }
                    }
                }
            }

            DataLoaded = true;
        }

        /// <summary>
        /// stage is a position in StageIds, so GetStages must have run first. Every record whose
        /// StageId equals that entry's value is loaded into a new PageData, and that page data is
        /// assigned to every group and list so all child elements show the chosen stage.
        /// </summary>
        public Task LoadStage(int stage)
        {
            // load stage data
            foreach (EntityRecord record in Records.Where(x => x.Row != null))
            {
                IMetaDataMember statemember = _metadata.MetaModel.GetTable(record.Row.TableName)?
                    .FindMemberByPropertyName("StageId");
                if (record.Row.GetMemberValue(statemember).ToString() == StageIds[stage].Value)
                {
                    PageData pageData = new PageData(new RecordData(this._logger, this._metadata, this._dataHandler));
                    pageData.DefaultViewData.Record.LoadRecord(this.ProjectionName, record);
                    ContentPageData = pageData;
                    
                    for (int i = 0; i < Groups.Count; i++)
                    {
                        Groups[i].PageData = ContentPageData;
                    }

                    for (int i = 0; i < Lists.Count; i++)
                    {
                        Lists[i].PageData = ContentPageData;
                    }
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Numbers stages by their position among records that have a row, counting records without
        /// a StageId member too, so the keys can skip values. For example, stage ids "A", "B", "C"
        /// with ActiveStage "B" give StageIds (0,A),(1,B),(2,C) and StageIndex 1. StageIndex keeps
        /// its previous value when no id matches, and both lists are appended to on every call.
        /// </summary>
        public Task GetStages()
        {
            var index = 0;
            foreach (EntityRecord record in Records.Where(x => x.Row != null))
            {
                IMetaDataMember statemember = _metadata.MetaModel.GetTable(record.Row.TableName)?
                    .FindMemberByPropertyName("StageId");
                IMetaDataMember statedescription = _metadata.MetaModel.GetTable(record.Row.TableName)?
                    .FindMemberByPropertyName("Description");
                if (statemember != null)
                {
                    var stageId = record.Row.GetMemberValue(statemember).ToString();
                    var stageDescription = record.Row.GetMemberValue(statedescription).ToString();
                    StageIds.Add(new KeyValuePair<int, string>(index, stageId));
                    StageNames.Add(new KeyValuePair<int, string>(index, stageDescription));
                    if (ProcessViewer.ActiveStage == stageId)
                        StageIndex = index;
                }
                index++;
            }
            return Task.CompletedTask;
        }
    }
}
