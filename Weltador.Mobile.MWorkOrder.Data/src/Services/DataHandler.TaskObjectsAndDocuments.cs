/*
 * Reads work tasks, their equipment objects, documents, pictures, measurements and document
 * classes from the app data context and shapes them into the models the work-order screens use.
 * Each public method runs its query inside WithDataContextAsync, passing its own name as the
 * second argument. Work task lists pass through GetWorkTasks, which fills in the priority category
 * and the visit-chain flag that GetTaskObjectsAsync and GetWorkTaskCount then use to filter.
 * Documents and pictures are tied to a task by key-reference strings that GetTaskF1KeyRefs builds
 * for the task and its steps. The single-task methods read the current user from _userInfo.
 */
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Localisation;
using ObjParameter = Weltador.Mobile.MWorkOrder.Data.Models.ObjParameter;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    public partial class DataHandler : DataAccessor<AppsDataContext>, IDataHandler
    {
        /// <summary>
        /// Builds one TaskObject per work task of the user, with its reported object, actual object
        /// and address. A null workTaskKeys means no key filter, while an empty collection skips
        /// every task. Visit-chain tasks are kept only when their assignment is visible.
        /// </summary>
        public async Task<IEnumerable<TaskObject>> GetTaskObjectsAsync(string userId, IEnumerable<WorkTaskKey> workTaskKeys = null)
        {
            return await WithDataContextAsync(ctx =>
            {
                var workTasks = GetWorkTasks(ctx, userId);

                var taskObjects = new List<TaskObject>();

                foreach (var workTask in workTasks)
                {

                    if (workTask == null)
                    {
                        continue;
                    }
                    

                    if (workTaskKeys != null)
                    {
                        // A task is kept only if its key matches one of the given keys under
                        // WorkTaskKey's equality.
                        if (!workTaskKeys.Contains(workTask.ToKey()))
                        {
                            continue;
                        }
                    }

                    // HasVisitChain was set by GetWorkTasks. Tasks without a chain skip the
                    // visibility check and are always kept.
                    if (workTask.HasVisitChain)
                    {
                        if (!IsVisitChainAssignmentVisible(ctx, workTask))
                        {
                            continue;
                        }
                    }

                    var jtTaskRow = workTask.JtTask;
                    var taskObject = new TaskObject
                    {
                        WorkTask = workTask,
                        ReportedObject = ctx.GetReportedEquipmentObjectDetails(jtTaskRow),
                        ActualObject = ctx.GetActualEquipmentObjectDetails(jtTaskRow),
                        Address = ctx.GetJtTaskAddress(jtTaskRow)
                    };
                    // The address's LocationId is copied onto the actual object only when both
                    // exist, so a missing address leaves the object's own LocationId unchanged.
                    if(taskObject.ActualObject != null && taskObject.Address != null)
                    {
                        taskObject.ActualObject.LocationId = taskObject.Address?.LocationId;
                    }
                    
                    // Set to true for every task in this list, unlike GetTaskObjectAsync, which
                    // clears it under the auto-sign settings.
                    taskObject.CanChangeObject = true;

                    taskObjects.Add(taskObject);
                }
                return taskObjects;
            }, "GetTaskObjectsAsync");
        }

        /// <summary>
        /// Counts the user's tasks, optionally limited to the given keys. Here
        /// IsVisitChainAssignmentVisible is called for every task, not only for those with a visit
        /// chain.
        /// </summary>
        private int GetWorkTaskCount(AppsDataContext ctx, string userId, IEnumerable<WorkTaskKey> workTaskKeys = null)
        {
            var workTasks = GetWorkTasks(ctx, userId);

            if (workTaskKeys != null)
            {
                return workTasks.Count(x => workTaskKeys.Contains(x.ToKey()) && IsVisitChainAssignmentVisible(ctx, x));
            }

            return workTasks.Count(x => IsVisitChainAssignmentVisible(ctx, x));
        }

        /// <summary>
        /// Light list variant: it only wraps each task from GetWorkTasks. It does no key, null or
        /// visibility filtering and loads no object or address details.
        /// </summary>
        public async Task<IEnumerable<TaskObject>> GetTaskObjectsListAsync(string userId)
        {
            return await WithDataContextAsync(ctx => GetWorkTasks(ctx, userId).Select(x => new TaskObject
            {
                WorkTask = x,
            }).ToList(), "GetTaskObjectsListAsync");
        }

        /// <summary>
        /// Enriches the user's tasks in place and returns the same sequence it got from the
        /// context. Null entries are skipped during enrichment but are still returned, so callers
        /// filter them out themselves.
        /// </summary>
        private IEnumerable<WorkTask> GetWorkTasks(AppsDataContext ctx, string userId)
        {
            var workTasks = ctx.GetWorkTasks(userId);

            foreach (var workTask in workTasks)
            {
                if (workTask == null)
                {
                    continue;
                }

                if (workTask.Priority != null)
                {
                    workTask.Priority.PriorityCategory = _priorities.MapCategory(workTask.Priority.PriorityId);
                }

                // A task has a visit chain when more than one execution instance shares its
                // ResourceActivitySeq. For example, three instances with seq 42 give true, and a
                // task whose instance is alone gives false. One count query runs per task.
                workTask.HasVisitChain = ctx.JtExecutionInstances.Count(x => x.ResourceActivitySeq == workTask.JtExecutionInstance.ResourceActivitySeq) > 1;
            }

            return workTasks;
        }

        /// <summary>
        /// Returns null when GetTaskData finds no task for this execution instance, task and
        /// current user.
        /// </summary>
        public async Task<TaskObject> GetTaskObjectAsync(long executionInstanceSeq, long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                var taskData = GetTaskData(ctx, executionInstanceSeq, taskSeq, _userInfo.UserId);

                if (taskData == null)
                {
                    return null;
                }

                var taskRow = taskData.JtTask;
                var taskObject = new TaskObject
                {
                    TaskData = taskData,
                    ReportedObject = GetReportedEquipmentObjectDetails(ctx, taskRow),
                    ActualObject = GetActualEquipmentObjectDetails(ctx, taskRow),
                    CanChangeObject = true
                };

                // If any of the three auto-auth-sign settings of the user is on, the object on the
                // task cannot be changed.
                if(_userInfo.AutoAuthSign || _userInfo.AutoAuthSignExpenses || _userInfo.AutoAuthSignExternalExpenses)
                {
                    taskObject.CanChangeObject = false;
                }

                return taskObject;
            }, "GetTaskObjectAsync");
        }

        /// <summary>
        /// Thin wrapper over the context query, kept alongside the static reported-object variant
        /// below.
        /// </summary>
        private EquipmentObjectRow GetActualEquipmentObjectDetails(AppsDataContext ctx, JtTaskRow task)
        {
            return ctx.GetActualEquipmentObjectDetails(task);
        }

        private static EquipmentObjectRow GetReportedEquipmentObjectDetails(AppsDataContext ctx, JtTaskRow task)
        {
            return ctx.GetReportedEquipmentObjectDetails(task);
        }

        /// <summary>
        /// Wraps the user's work task for the given sequence in an EiPlanning. It returns null when
        /// the task isn't found, and GetTaskPlanningAsync does the same at task level through
        /// TaskData.
        /// </summary>
        public async Task<EiPlanning> GetExecutionInstancePlanningAsync(long mobileWorkOrderSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                var workTask = GetWorkTask(ctx, mobileWorkOrderSeq, _userInfo.UserId);
                if (workTask == null)
                {
                    return null;
                }

                var eiPlanning = new EiPlanning
                {
                    WorkTask = workTask
                };
                return eiPlanning;
            }, "GetExecutionInstancePlanningAsync");
        }

        public async Task<EiPlanning> GetTaskPlanningAsync(long mobileWorkOrderSeq, long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                var taskData = GetTaskData(ctx, mobileWorkOrderSeq, taskSeq, _userInfo.UserId);
                if (taskData == null)
                {
                    return null;
                }

                var eiPlanning = new EiPlanning
                {
                    TaskData = taskData
                };
                return eiPlanning;
            }, "GetTaskPlanningAsync");
        }

        /// <summary>
        /// Same pattern as the planning methods, but it builds an EiReportIn. It returns null when
        /// no work task is found for the current user.
        /// </summary>
        public async Task<EiReportIn> GetExecutionInstanceReportInAsync(long mobileWorkOrderSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                var workTask = GetWorkTask(ctx, mobileWorkOrderSeq, _userInfo.UserId);
                if (workTask == null)
                {
                    return null;
                }

                var eiReportIn = new EiReportIn
                {
                    WorkTask = workTask
                };
                return eiReportIn;
            }, "GetExecutionInstanceReportInAsync");
        }

        /// <summary>
        /// Task-level counterpart of the report-in method. It returns null when GetTaskData finds
        /// nothing.
        /// </summary>
        public async Task<EiReportIn> GetTaskReportInAsync(long mobileWorkOrderSeq, long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                var taskData = GetTaskData(ctx, mobileWorkOrderSeq, taskSeq, _userInfo.UserId);
                if (taskData == null)
                {
                    return null;
                }

                var eiReportIn = new EiReportIn
                {
                    TaskData = taskData
                };
                return eiReportIn;
            }, "GetTaskReportInAsync");
        }

        /// <summary>
        /// Builds the key-reference strings that documents and pictures carry in F1KeyRef. Step
        /// refs come first, then the task ref. For example, task 10 with steps 1 and 2 gives
        /// "JtTaskStep:TASK_SEQ=10^TASK_STEP_SEQ=1^", "JtTaskStep:TASK_SEQ=10^TASK_STEP_SEQ=2^" and
        /// "JtTask:TASK_SEQ=10^". Matching is by exact string, so the format must stay identical to
        /// the stored refs. If neither the steps nor the task are found, the list is empty.
        /// </summary>
        private List<string> GetTaskF1KeyRefs(AppsDataContext ctx, long taskSeq)
        {
            var lstF1KeyRefs = new List<string>();

            var lstJtTaskStep = ctx.GetTaskStepRows(taskSeq).Select(x => string.Format("JtTaskStep:TASK_SEQ={0}^TASK_STEP_SEQ={1}^", x.TaskSeq, x.TaskStepSeq));
            if (lstJtTaskStep != null && lstJtTaskStep.Any())
            {
                lstF1KeyRefs.AddRange(lstJtTaskStep);
            }

            // The task ref is added only if the task row exists, so step refs can still be
            // returned for a missing task row.
            var lstJtTask = ctx.GetTask(taskSeq);
            if (lstJtTask != null)
            {
                lstF1KeyRefs.Add(string.Format("JtTask:TASK_SEQ={0}^", lstJtTask.TaskSeq));
            }

            return lstF1KeyRefs;
        }

        /// <summary>
        /// Returns the task's current document revisions whose DocKeyType matches the requested
        /// assignment type, ordered by RowId.
        /// </summary>
        public async Task<IEnumerable<TaskDocument>> GetTaskDocumentsAsync(long taskSeq, bool isTaskStep)
        {
            return await WithDataContextAsync(ctx =>
            {
                var lstF1KeyRefs = GetTaskF1KeyRefs(ctx, taskSeq);
                // Old revisions are excluded: OldDocRevRec must be null, _FALSE or the literal
                // text "NULL". ToList loads the rows before the in-memory key-ref filter. The
                // inner join drops any document whose class has no MobileDocClass row.
                var documents = from d in ctx.MobileDocumentRevisions.Where(x => x.OldDocRevRec == null || x.OldDocRevRec == _FALSE || x.OldDocRevRec == "NULL").ToList().Where(x => lstF1KeyRefs.Contains(x.F1KeyRef))
                                join mdc in ctx.MobileDocClasses on d.DocClass equals mdc.DocClass 
                                select new { x = d, mdc = mdc };
                var docAssignType = isTaskStep ? DocAssignType.TaskStep : DocAssignType.Task;
                // The DocKeyType filter runs after TaskDocument is built, because the value is
                // read from that model. Step documents and task documents share the same key-ref
                // list and are told apart only here.
                return documents.OrderBy(a => a.x.RowId).Select(a => new TaskDocument
                {                    
                    DocumentRevision = a.x,
                    MobileDocumentClass = a.mdc
                }).Where(x => x.DocKeyType == docAssignType).ToArray();
            }, "GetTaskDocumentsAsync");
        }

        /// <summary>
        /// Fetches one document by RowId, but only if it belongs to the task or one of its steps.
        /// Unlike the list method, old revisions are not filtered out.
        /// </summary>
        public async Task<TaskDocument> GetTaskDocumentAsync(long taskSeq, long rowId)
        {
            return await WithDataContextAsync(ctx =>
            {
                var lstF1KeyRefs = GetTaskF1KeyRefs(ctx, taskSeq);
                var taskDocument = from d in ctx.MobileDocumentRevisions.Where(x => x.RowId == rowId).ToList().Where(x => lstF1KeyRefs.Contains(x.F1KeyRef)).ToList()
                                join mdc in ctx.MobileDocClasses on d.DocClass equals mdc.DocClass into mdcs
                                select new { x = d, mdcs = mdcs };

                // The group join with DefaultIfEmpty acts as a left join, so a document without a
                // matching class is still returned, with a null MobileDocumentClass. The result is
                // null when nothing matches.
                return taskDocument.SelectMany(a => a.mdcs.DefaultIfEmpty(), (a, mdc) =>
                            new TaskDocument
                            {
                                DocumentRevision = a.x,
                                MobileDocumentClass = mdc

                            }).FirstOrDefault();
            }, "GetTaskDocumentAsync");
        }

        /// <summary>
        /// With no taskSeq, every picture row is returned. Otherwise only pictures whose F1KeyRef
        /// matches the task or one of its steps are returned.
        /// </summary>
        public async Task<IEnumerable<MobileWorkOrderPictureRow>> GetPictureRowsAsync(long? taskSeq = null)
        {
            return await WithDataContextAsync(ctx =>
            {
                if (!taskSeq.HasValue)
                    return ctx.MobileWorkOrderPictures.ToArray();
                var lstF1KeyRefs = GetTaskF1KeyRefs(ctx, taskSeq.Value);
                return ctx.MobileWorkOrderPictures.Where(p => lstF1KeyRefs.Contains(p.F1KeyRef)).ToArray();
            }, "GetPictureRowsAsync");
        }

        public async Task<IEnumerable<WoPicture>> GetTaskPictureAsync(long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                // Only pictures not tied to a survey answer are returned (SurveyAnswerId null or 0).
                // A picture taken on a step is returned with its step.
                var steps = ctx.JtTaskSteps.Where(x => x.TaskSeq == taskSeq).ToArray();
                // ToList loads the matching pictures first, so the step lookup runs in memory
                // against the steps array. TaskStep stays null if the picture has no step or its
                // step isn't among this task's steps.
                var wpictures = from p in ctx.MobileWorkOrderPictures.Where(x => x.TaskSeq == taskSeq && (x.SurveyAnswerId == null || x.SurveyAnswerId == 0)).ToList()
                                select new WoPicture
                                {
                                    Picture = p,
                                    TaskStep = p.TaskStepSeq == null ? null : steps.FirstOrDefault(t => t.TaskStepSeq == p.TaskStepSeq),
                                };
                return wpictures.ToList();
            }, "GetTaskPictureAsync");
        }

        /// <summary>
        /// With a null taskStepSeq, all of the task's non-survey pictures are returned, including
        /// those without a step. Otherwise only pictures on that step are returned. The filter is
        /// applied lazily over the already loaded list.
        /// </summary>
        public async Task<IEnumerable<WoPicture>> GetTaskStepPictureAsync(long taskSeq, long? taskStepSeq)
        {
            var images = await GetTaskPictureAsync(taskSeq);
            return images.Where(i => taskStepSeq.HasValue ? i.HasTaskStep && i.TaskStep.TaskStepSeq == taskStepSeq.Value : true);
            
        }

        public async Task<IEnumerable<MobileDocClassRow>> GetUploadMobileDocClass()
        {
            // Classes whose DefaultWebClient is unset count as allowed; only an explicit false
            // excludes a class.
            return await WithDataContextAsync(ctx =>  ctx.MobileDocClasses.Where(docClass => docClass.DefaultWebClient == true || docClass.DefaultWebClient == null).ToArray(),"GetUploadMobileDocClass");
        }

        public async Task<MobileDocClassRow> GetDocumentClassAsync(string docClass)
        {
            return await WithDataContextAsync(ctx => ctx.MobileDocClasses.FirstOrDefault(x => (x.DocClass == docClass)),"GetDocumentClassAsync");
        }

        public async Task<MobileDocClassRow> GetDefaultDocumentClassAsync()
        {
            // Returns the first class flagged MobileDefault, or null when none is flagged.
            return await WithDataContextAsync(ctx => ctx.MobileDocClasses.Where(x => (x.MobileDefault == FndBoolean.True)).FirstOrDefault(),"GetDefaultDocumentClassAsync");
        }

        public async Task<IEnumerable<EdmApplicationRow>> GetEDMApplicationsAsync()
        {
            return await WithDataContextAsync(ctx => ctx.EdmApplications.ToArray(), "GetEDMApplicationsAsync");
        }
        public async Task<EquipmentObjectRow> GetObjectAsync(string contract, string mchCode)
        {
            return await WithDataContextAsync(ctx =>
            {
                // The object is identified by the contract and machine code pair, and the result
                // is null if no row matches.
                return ctx.EquipmentObjects.FirstOrDefault(x => x.Contract == contract && x.MchCode == mchCode);
            }, "GetObjectAsync");
        }

        public async Task<EquipmentObjectRow> GetObjectViaLuRowKeyAsync(string luName, string rowKey)
        {
            return await WithDataContextAsync(ctx =>
            {
                // Only the "EquipmentObject" name is handled. Any other name, including null,
                // returns null.
                switch (luName)
                {
                    case "EquipmentObject":
                        return ctx.EquipmentObjects.FirstOrDefault(x => x.ObjectRowKey == rowKey);
                }
                return null;
            }, "GetObjectViaLuRowKeyAsync");
        }

        public async Task<CustomerRow> GetCustomerAsync(string customerId)
        {
            return await WithDataContextAsync(ctx =>
            {
                return ctx.Customers.FirstOrDefault(x => x.CustomerId == customerId);
            }, "GetCustomerAsync");
        }

        public async Task<IEnumerable<EquipmentObjectTestPntRow>> GetObjectsTestPointsAsync(string contract, string mchCode)
        {
            return await WithDataContextAsync(ctx =>
            {
                return ctx.EquipmentObjectTestPnts.Where(x => x.Contract == contract && x.MchCode == mchCode).ToArray();
            }, "GetObjectsTestPointsAsync");
        }

        /// <summary>
        /// Returns the object's parameters, each joined in memory with its test point and
        /// measurement parameter. A null testPointId returns every parameter of the object.
        /// </summary>
        public async Task<IEnumerable<ObjParameter>> GetObjectsParametersAsync(string contract, string mchCode, string testPointId)
        {
            return await WithDataContextAsync(ctx =>
            {
                // Each parameter of the object (on the given test point, when one is given) comes
                // with its test point and its measurement parameter.
                var testPoints = ctx.EquipmentObjectTestPnts.Where(x => x.Contract == contract && x.MchCode == mchCode).ToArray();
                var parameters = ctx.MeasurementParameters.ToArray();
                // All rows are loaded first, so the lookups below run in memory. TestPoint or
                // Param is null when no matching row exists.
                return (from p in ctx.EquipmentObjectParams.Where(x => x.Contract == contract && x.MchCode == mchCode).ToArray()
                        where testPointId == null || p.TestPointId == testPointId
                        select new ObjParameter
                        {
                            ObjParam = p,
                            TestPoint = testPoints.FirstOrDefault(t => t.TestPointId == p.TestPointId),
                            Param = parameters.FirstOrDefault(x => x.ParameterCode == p.ParameterCode)
                        }).ToArray();
            }, "GetObjectsParametersAsync");
        }

        /// <summary>
        /// Passes true as the final argument to CreateMeasurementData, which the other overload
        /// leaves at its default.
        /// </summary>
        public async Task<Models.MeasurementData> GetMeasurementData(string parameterCode, long testPntSeq, long valueSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                return CreateMeasurementData(ctx, parameterCode, testPntSeq, valueSeq, true);
            }, "GetMeasurementData");
        }

        public async Task<Models.MeasurementData> GetMeasurementData(long valueSeq, long testPntSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                // The parameter is the one of the measurement with this value sequence.
                var parameterCode = ctx.MobileObjectMeasurements.Where(p => p.ValuesSeq == valueSeq && p.TestPntSeq == testPntSeq).Select(p => p.ParameterCode).FirstOrDefault();
                // If no measurement matches the value and test point sequences, parameterCode is
                // null and is passed on as null.
                return CreateMeasurementData(ctx, parameterCode, testPntSeq, valueSeq);
            }, "GetMeasurementData");
        }

        /// <summary>
        /// Returns whatever GetObjectsInUse yields for the context.
        /// </summary>
        public async Task<IEnumerable<EquipmentObjectRow>> GetFindByObjectsAsync()
        {
            return await WithDataContextAsync(ctx =>
            {
                return GetObjectsInUse(ctx);
            }, "GetFindByObjectsAsync");
        }
    }
}
