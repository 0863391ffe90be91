/*
 * Private helpers of the data handler that read the local data and assemble results: pool tasks
 * with their priority category, surveys with questions, child surveys, alternatives and previous
 * answers, filtered inventory parts, feature counts, error type choices, type designations,
 * measurement pairs and execution instance reports. Most take an open AppsDataContext from the
 * caller, so several reads share one context. GetPoolTasksWithPriorityCategories opens its own
 * context through WithDataContextAsync, and IsTimeClockingRoleUser creates one from _db. Many
 * queries call ToArray before filtering, so the later Where, Any and FirstOrDefault run in memory
 * over the whole table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using WelriVio.Framework.Data;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    /// <summary>
    /// Helpers the data handler's queries rest on.
    /// </summary>
    public partial class DataHandler : DataAccessor<AppsDataContext>, IDataHandler
    {
        /// <summary>
        /// The same as the base method; the caller's name is passed as "method".
        /// </summary>
        protected new Task<K> WithDataContextAsync<K>(Func<AppsDataContext, K> action, [CallerMemberName] string method = null)
        {
            // The name supplied by CallerMemberName, or one passed explicitly as
            // GetPoolTasksWithPriorityCategories does, is forwarded unchanged to the base call.
            return base.WithDataContextAsync(action, method);
        }

        private async Task<IEnumerable<PoolTask>> GetPoolTasksWithPriorityCategories()
        {
            // The explicit name "GetPoolTasks" replaces this method's own name for the base call.
            return await WithDataContextAsync(ctx =>
            {
                // MappingSource is static, so each call overwrites the map shared by all PoolTask
                // objects with this context's model source.
                PoolTask.MappingSource = ctx.Model.Source;
                // Materializing the tasks makes the objects given a category below the same ones
                // that are returned.
                var poolTasks = ctx.GetPoolTasks().ToArray();
                // Tasks with no priority row are returned as they are; the others get their
                // category from _priorities, for example High for an id in the high list.
                foreach (var poolTask in poolTasks.Where(x => x.Priority != null))
                {
                    poolTask.Priority.PriorityCategory = _priorities.MapCategory(poolTask.Priority.PriorityId);
                }
                return poolTasks;
            }, "GetPoolTasks");
        }

        /// <summary>
        /// True when the user reports time by role: a time type role belongs to the parent resource
        /// of one of the user's resource groups.
        /// </summary>
        private bool IsTimeClockingRoleUser
        {
            get
            {
                // With no employee number there are no resource groups to match, so the user is
                // not a role user.
                if (string.IsNullOrEmpty(_userInfo.EmployeeNo))
                {
                    return false;
                }

                // A new context is created on every read of the property, so each read costs two
                // table queries.
                var ctx = _db.CreateDataContext();
                // These are the parent resource seqs of the user's resource groups; a time type
                // role on any of them makes the result true.
                var parentResources = ctx.MobileResourceGroups.Where(x => x.EmpNo == _userInfo.EmployeeNo).Select(x => x.ResourceParentSeq).ToArray();
                // All time type roles are loaded and matched in memory.
                return ctx.MobileTimeTypeRoles.ToArray().Any(x => parentResources.Contains(x.ResourceSeq));
            }
        }

        #region Surveys

        /// <summary>
        /// The surveys of the entry point, or the one with the given id. With the survey data, each
        /// comes with its questions, alternatives, child surveys and the user's previous answers.
        /// </summary>
        private List<MobileSurvey> GetSurveys(AppsDataContext ctx, SurveyEntryPoint entryPoint, bool includeSurveyData, string surveyId = null)
        {
            // The work task of the entry point is looked up first and handed to SurveyHelper
            // together with the optional survey id.
            var surveys = SurveyHelper.GetSurveys(ctx, entryPoint, SurveyHelper.GetWorkTask(ctx, entryPoint), surveyId);
            // Without survey data, no questions, alternatives, child surveys or previous answers
            // are loaded here.
            if (includeSurveyData)
            {
                foreach (var survey in surveys)
                {
                    LoadSurveyData(ctx, entryPoint, survey);
                }
            }
            return surveys;
        }

        private void LoadSurveyData(AppsDataContext ctx, SurveyEntryPoint entryPoint, MobileSurvey survey)
        {
            // Previous answers are limited to those given by this employee.
            var employeeId = _userInfo.EmployeeNo;
            // The input masks are read once and shared by the questions of the survey and of all
            // its child surveys.
            var masks = ctx.SurveyInputMasks.ToArray();
            survey.Questions = GetSurveyQuestions(ctx, survey.Survey.SurveyId, masks);

            // The set holds each child survey id once, however many questions lead to it.
            var childSurveyIds = new HashSet<string>();
            GetChildSurveyIds(ctx, survey.Survey.SurveyId, childSurveyIds);
            survey.ChildSurveys = new Dictionary<string, ChildSurvey>();
            // The survey's own id is skipped, so a question leading back to the root does not add
            // the root as its own child.
            foreach (var childSurveyId in childSurveyIds.Where(x => x != survey.Survey.SurveyId))
            {
                var childRow = ctx.Surveys.FirstOrDefault(x => x.SurveyId == childSurveyId);
                // A child id with no local survey row is left out instead of failing.
                if (childRow == null)
                {
                    continue;
                }
                // A child with no mobile details of its own uses the root survey's details.
                survey.ChildSurveys[childSurveyId] = new ChildSurvey
                {
                    Survey = childRow,
                    SurveyMobileDetails = ctx.SurveyMobileDetails.FirstOrDefault(x => x.SurveyId == childSurveyId) ?? survey.SurveyMobileDetails,
                    Questions = GetSurveyQuestions(ctx, childSurveyId, masks)
                };
            }

            // These are the alternative ids of the root and child questions, each listed once;
            // questions without an alternative add none.
            var alternativeIds = survey.Questions.Concat(survey.ChildSurveys.Values.SelectMany(x => x.Questions))
                .Where(x => x.AlternativeId != null).Select(x => x.AlternativeId).Distinct().ToArray();
            // All alternative items are read once; each id maps to its items in ItemNo order, and
            // an id with no items maps to an empty array.
            var altItems = ctx.SurveyAltItems.ToArray();
            survey.AlternativeItems = alternativeIds.ToDictionary(
                id => id,
                id => (IEnumerable<SurveyAltItemRow>)altItems.Where(x => x.AlternativeId == id).OrderBy(x => x.ItemNo).ToArray());

            // Answers to the root survey come first, followed by the answers to its child surveys
            // that are found through them.
            var answers = GetPreviousAnswerSet(ctx, entryPoint, survey.Survey.SurveyId, employeeId);
            survey.PreviousAnswers = answers
                .Concat(GetPreviousChildAnswers(ctx, survey.Questions, answers, survey.ChildSurveys, employeeId))
                .ToArray();
        }

        /// <summary>
        /// The questions of a survey in question order, with the format of their input mask.
        /// </summary>
        private static SurveyQuestionRow[] GetSurveyQuestions(AppsDataContext ctx, string surveyId, SurveyInputMaskRow[] masks)
        {
            // Rows are filtered before ToArray and sorted after it, in QuestionNo order.
            var questions = ctx.SurveyQuestions.Where(x => x.SurveyId == surveyId).ToArray().OrderBy(x => x.QuestionNo).ToArray();
            // A question whose mask id matches no mask keeps its format and description as they
            // were.
            foreach (var question in questions.Where(x => x.MaskId != null))
            {
                var mask = masks.FirstOrDefault(x => x.MaskId == question.MaskId);
                if (mask != null)
                {
                    // The mask's format and description are copied onto the question row, so
                    // callers need no separate mask lookup.
                    question.MaskFormat = mask.Mask;
                    question.MaskDescription = mask.MaskDescription;
                }
            }
            return questions;
        }

        /// <summary>
        /// The answers given to the connected survey of a previous answer, with their pictures.
        /// </summary>
        MobileSurveyAnswer[] GetPreviousChildAnswers(AppsDataContext ctx, MobileSurveyAnswer parentAnswer, string employeeId)
        {
            // Child answers point to their parent answer through SupAnswerId.
            var parentAnswerId = parentAnswer.MobileWoSurveyAnswer.AnswerId;
            // Both answer tables are loaded and joined in memory, and only answers given by the
            // employee are kept.
            var childAnswers = (from mwsa in ctx.MobileWoSurveyAnswers.Where(x => x.SupAnswerId == parentAnswerId).ToArray()
                                join sa in ctx.SurveyAnswers.ToArray() on mwsa.AnswerId equals sa.AnswerId
                                where sa.EmpNo == employeeId
                                select new MobileSurveyAnswer { SurveyAnswer = sa, MobileWoSurveyAnswer = mwsa }).ToArray();
            foreach (var answer in childAnswers)
            {
                // Pictures are matched to each answer's id through SurveyAnswerId, with one query
                // per answer.
                answer.Pictures = ctx.MobileWorkOrderPictures.Where(x => x.SurveyAnswerId == answer.MobileWoSurveyAnswer.AnswerId).ToList();
            }
            return childAnswers;
        }

        #endregion

        #region Inventory parts

        /// <summary>
        /// Returns every part of the site, with no stock filter.
        /// </summary>
        private IEnumerable<InventoryPartRow> GetInventoryParts(AppsDataContext ctx, string contract)
        {
            return ctx.InventoryParts.Where(x => x.Contract == contract).ToArray();
        }

        private IEnumerable<InventoryPartRow> GetInventoryParts(AppsDataContext ctx, bool requireQuantityOnHand, bool excludeReserved, bool overrideZeroStockForItemsWithStructure)
        {
            // Covers all sites, with no activity restriction.
            var parts = ctx.InventoryParts.ToArray();
            return FilterInventoryParts(ctx, parts, requireQuantityOnHand, excludeReserved, null, overrideZeroStockForItemsWithStructure);
        }

        private IEnumerable<InventoryPartRow> GetInventoryParts(AppsDataContext ctx, string contract, bool requireQuantityOnHand, bool excludeReserved, long? activitySeq, bool overrideZeroStockForItemsWithStructure)
        {
            // Covers the parts of one site; the activity limits which locations count as stock.
            var parts = ctx.InventoryParts.Where(x => x.Contract == contract).ToArray();
            return FilterInventoryParts(ctx, parts, requireQuantityOnHand, excludeReserved, activitySeq, overrideZeroStockForItemsWithStructure);
        }

        /// <summary>
        /// With a quantity required, only parts with stock left on one of their material locations
        /// (reservations taken off when asked; only the activity's project stock when an activity
        /// is given) are kept. Parts that have a spare structure are kept without stock when the
        /// override is set.
        /// </summary>
        private static InventoryPartRow[] FilterInventoryParts(AppsDataContext ctx, InventoryPartRow[] parts, bool requireQuantityOnHand, bool excludeReserved, long? activitySeq, bool overrideZeroStockForItemsWithStructure)
        {
            // When no quantity is required, every part is returned and the other flags have no
            // effect.
            if (!requireQuantityOnHand)
            {
                return parts;
            }

            // A location counts when its on-hand quantity, less the reserved quantity when
            // excludeReserved is set, is above zero, with nulls taken as zero. For example, 5 on
            // hand and 5 reserved gives 0 and drops out when reservations are excluded, but counts
            // as 5 when they are kept.
            var locations = ctx.MobileMaterialLocations.ToArray()
                .Where(x => activitySeq == null || x.ActivitySeq == activitySeq)
                .Where(x => x.QtyOnhand.GetValueOrDefault() - (excludeReserved ? x.QtyReserved.GetValueOrDefault() : 0) > 0)
                .ToArray();
            // Structures are read only when the override is set; otherwise the empty array lets no
            // part pass by that route.
            var structures = overrideZeroStockForItemsWithStructure ? ctx.MobileEquipSpareStructures.ToArray() : new MobileEquipSpareStructureRow[0];

            // A part passes when a location has the same site and part number, or when a spare
            // structure names it as a spare on its site.
            return parts.Where(p => locations.Any(l => l.Contract == p.Contract && l.PartNo == p.PartNo)
                                    || structures.Any(s => s.SpareContract == p.Contract && s.SpareId == p.PartNo))
                        .ToArray();
        }

        #endregion

        /// <summary>
        /// The number shown on the home tile or menu entry of a feature; null for features that
        /// show no number.
        /// </summary>
        private int? GetAppFeatureCount(AppsDataContext ctx, AppFeatureType featureType)
        {
            // Each count is computed anew on every call, using the given context.
            switch (featureType)
            {
                case AppFeatureType.WorkOrders:
                    return GetWorkTaskCount(ctx, _userInfo.UserId);
                case AppFeatureType.WorkOrdersNotPool:
                    // Null entries are skipped and pool tasks are not counted.
                    return GetWorkTasks(ctx, _userInfo.UserId).Count(x => x != null && !x.IsPool);
                case AppFeatureType.PoolTasks:
                    return ctx.GetPoolTasks().Count();
                case AppFeatureType.Objects:
                    return GetObjectsInUse(ctx).Length;
                case AppFeatureType.Measurements:
                    return ctx.GetObjectMeasurements().Count();
                case AppFeatureType.Questionnaires:
                    return SurveyHelper.GetSurveyCount(ctx, SurveyEntryPoint.ForEmployee());
                case AppFeatureType.Stock:
                    // Counts distinct site and part pairs whose on-hand quantity less the reserved
                    // quantity is above zero, so a part stocked on three locations of one site
                    // counts once.
                    return ctx.MobileMaterialLocations.ToArray()
                        .Where(x => x.QtyOnhand.GetValueOrDefault() - x.QtyReserved.GetValueOrDefault() > 0)
                        .Select(x => new { x.Contract, x.PartNo }).Distinct().Count();
                case AppFeatureType.PurchaseOrderReceipts:
                    return ctx.PurchaseOrderLines.Count();
                case AppFeatureType.StockMove:
                    // Adds the transits with a positive quantity to the number of outgoing
                    // transport task lines.
                    return ctx.InventoryInTransits.Where(x => x.QtyInTransit > 0).Count() + ctx.GetOutgoingTransportTasks().OutgoingTasks.Count();
                default:
                    return null;
            }
        }

        /// <summary>
        /// The error types to choose from, after an empty entry: for an item class and symptom the
        /// types of that symptom on the class, otherwise every error type that is not blocked.
        /// </summary>
        private static List<WelriVio.UI.Observables.SelectableItem<string>> GetSelectableWOErrTypeCodes(AppsDataContext ctx, string itemClassId, string symptom)
        {
            var types = new List<WelriVio.UI.Observables.SelectableItem<string>>();
            // The empty entry, with a null value, always comes first so that the choice can be
            // left blank.
            types.Insert(0, WelriVio.UI.Observables.SelectableItem<string>.Create(string.Empty, null));
            // Codes blocked for list use are dropped in both cases.
            var codes = ctx.WorkOrderTypeCodes.Where(x => x.BlockLovUse == _FALSE).ToArray();
            // Both the item class and the symptom must be given; with only one of them, the full
            // unblocked list is offered.
            if (!string.IsNullOrEmpty(itemClassId) && !string.IsNullOrEmpty(symptom))
            {
                var errTypes = ctx.Symptoms.Where(x => x.ItemClassId == itemClassId && x.ErrSymptom == symptom).Select(x => x.ErrType).ToArray();
                codes = codes.Where(x => errTypes.Contains(x.ErrType)).ToArray();
            }
            // The list is sorted by description and then by code, and a code with no description
            // shows its code as the text.
            types.AddRange(codes.OrderBy(x => x.Description).ThenBy(x => x.ErrType)
                .Select(x => new WelriVio.UI.Observables.SelectableItem<string>(x.Description ?? x.ErrType, x.ErrType)));
            return types;
        }

        /// <summary>
        /// The type designations of the object's type, with the alphanumeric and numeric
        /// specification values of their technical object references.
        /// </summary>
        private static TypeDesignation GetTypeDesignation(AppsDataContext ctx, EquipmentObjectRow equipmentObject)
        {
            // Type designations are matched on the object's Type.
            var typeDesignation = new TypeDesignation
            {
                TypeDesignations = ctx.TypeDesignations.Where(x => x.Type == equipmentObject.Type).ToArray()
            };
            // Attributes and references are loaded once; each specification value gets the first
            // attribute row with the same attribute, or null.
            var attributes = ctx.TechnicalAttribStds.ToArray();
            var references = ctx.TechnicalObjectReferences.ToArray();
            // Each technical object reference whose KeyRef matches a designation adds its
            // alphanumeric and numeric specification values.
            foreach (var techObjRef in typeDesignation.TypeDesignations.SelectMany(typedes => references.Where(x => x.KeyRef == typedes.KeyRef)))
            {
                // Calling ToArray after each Concat keeps the sequence materialized instead of
                // building a chain of lazy concatenations.
                typeDesignation.TechnicalSpecAlphanums = typeDesignation.TechnicalSpecAlphanums.Concat(
                    ctx.TechnicalSpecAlphanums.Where(x => x.TechnicalSpecNo == techObjRef.TechnicalSpecNo).ToArray()
                        .Select(x => new TechnicalSpecAlphnumeric { TechnicalSpecAlphanumRow = x, TechnicalAttribStd = attributes.FirstOrDefault(a => a.Attribute == x.Attribute) })).ToArray();
                typeDesignation.TechnicalSpecNumerics = typeDesignation.TechnicalSpecNumerics.Concat(
                    ctx.TechnicalSpecNumerics.Where(x => x.TechnicalSpecNo == techObjRef.TechnicalSpecNo).ToArray()
                        .Select(x => new TechnicalSpecNumeric { TechnicalSpecNumericRow = x, TechnicalAttribStd = attributes.FirstOrDefault(a => a.Attribute == x.Attribute) })).ToArray();
            }
            return typeDesignation;
        }

        /// <summary>
        /// A measurement with the one taken before it on the same test point and parameter, the
        /// object, its parameter and test point. Parts that are not found stay null. For a new
        /// reading the previous one is the latest, unless the given one is the latest itself.
        /// </summary>
        private static MeasurementData CreateMeasurementData(AppsDataContext ctx, string parameterCode, long testPntSeq, long valueSeq, bool forNew = false)
        {
            var data = new MeasurementData();
            // These are the readings of the test point and parameter, newest first by RegDate and
            // then by ValuesSeq.
            var measurements = ctx.MobileObjectMeasurements.Where(x => x.TestPntSeq == testPntSeq && x.ParameterCode == parameterCode).ToArray()
                .OrderByDescending(x => x.RegDate).ThenByDescending(x => x.ValuesSeq).ToArray();
            // Null when valueSeq is not among the readings.
            data.Measurement = measurements.FirstOrDefault(x => x.ValuesSeq == valueSeq);
            // The previous reading is the newest one when the given reading is missing, or when
            // forNew is set and the given reading is not the newest. Otherwise it is the first
            // older reading, meaning an earlier RegDate or the same RegDate with a lower
            // ValuesSeq. For example, with seqs 7, 5 and 3 on distinct dates and valueSeq 5, the
            // previous reading is 3, but with forNew it is 7.
            data.PreviousMeasurement = data.Measurement == null || (forNew && measurements.FirstOrDefault() != data.Measurement)
                ? measurements.FirstOrDefault()
                : measurements.Where(x => x.ValuesSeq != valueSeq && (x.RegDate < data.Measurement.RegDate || (x.RegDate == data.Measurement.RegDate && x.ValuesSeq < valueSeq))).FirstOrDefault();
            // True only when the given reading exists and is the newest one.
            data.IsLatestMeasurement = data.Measurement != null && measurements.FirstOrDefault() == data.Measurement;
            data.Parameter = ctx.MeasurementParameters.FirstOrDefault(x => x.ParameterCode == parameterCode);
            data.ObjTestPoint = ctx.EquipmentObjectTestPnts.FirstOrDefault(x => x.TestPntSeq == testPntSeq);
            // Without a test point, the object and its parameter stay null.
            if (data.ObjTestPoint != null)
            {
                data.Object = ctx.EquipmentObjects.FirstOrDefault(x => x.Contract == data.ObjTestPoint.Contract && x.MchCode == data.ObjTestPoint.MchCode);
                data.ObjParameter = ctx.EquipmentObjectParams.FirstOrDefault(x => x.Contract == data.ObjTestPoint.Contract && x.MchCode == data.ObjTestPoint.MchCode
                    && x.TestPointId == data.ObjTestPoint.TestPointId && x.ParameterCode == parameterCode);
            }
            return data;
        }

        /// <summary>
        /// Fills the report of an execution instance: the work task and its address, customer,
        /// signatures, workflow configuration and reported lines; with children, the report of each
        /// child work order too.
        /// </summary>
        private void GetExecutionInstanceReportObjectDetail(long executionInstanceSeq, long taskSeq, EiReportObject report, AppsDataContext ctx, bool includeChildren)
        {
            // The mobile work order must match both the task and the execution instance; when
            // there is none, or no work task is found for it, the report is left untouched.
            var mobileWorkOrder = ctx.MobileWorkOrders.FirstOrDefault(x => x.TaskSeq == taskSeq && x.ExecutionInstanceSeq == executionInstanceSeq);
            // The work task is read for the user of the mobile work order, not necessarily the
            // current user.
            var workTask = mobileWorkOrder == null ? null : GetWorkTask(ctx, mobileWorkOrder.MobileWorkOrderSeq, mobileWorkOrder.UserId);
            if (workTask == null)
            {
                return;
            }

            report.ExecutionInstance = workTask;
            report.UserId = _userInfo.UserId;
            report.Address = GetJtTaskAddressRow(ctx, taskSeq);
            // The customer is looked up only when the task names one.
            report.Customer = workTask.JtTask.CustomerNo == null ? null : ctx.Customers.FirstOrDefault(x => x.CustomerId == workTask.JtTask.CustomerNo);
            var signatures = ctx.MobileTaskSignatures.Where(x => x.TaskSeq == taskSeq).ToArray();
            // These are the first customer and executed-by signatures of the task, and either may
            // be null.
            report.WoSignatureCustomer = signatures.FirstOrDefault(x => x.MobSignatureType == MobileTaskSignatureType.Customer);
            report.WoSignatureEngineer = signatures.FirstOrDefault(x => x.MobSignatureType == MobileTaskSignatureType.ExecutedBy);
            report.Filter = WorkflowHelper.GetMatchingWorkflowConfigurationFilter(ctx, workTask.JtTask);
            // The actions follow the matching workflow configuration; with no match they stay
            // null.
            report.Actions = report.Filter == null ? null : ctx.MobileWorkflowCfgActions.Where(x => x.ConfigurationSeq == report.Filter.ConfigurationSeq).ToArray();
            // Only requisition lines with an issued quantity above zero appear in the report.
            report.MaterialRequisitionLines = ctx.MobileMaterialReqLines.Where(x => x.TaskSeq == taskSeq && x.QtyIssued > 0).ToArray();
            report.Expenses = ctx.MobileTaskExpenses.Where(x => x.TaskSeq == taskSeq).ToArray();
            // Time reports are limited to this execution instance, while expenses, pictures and
            // the other lines cover the whole task.
            report.TimeReports = ctx.MobileTaskClockings.Where(x => x.TaskSeq == taskSeq && x.ExecutionInstanceSeq == executionInstanceSeq).ToArray();
            report.Pictures = ctx.MobileWorkOrderPictures.Where(x => x.TaskSeq == taskSeq).ToArray();
            report.PurchReqLines = ctx.MobilePurchReqLines.Where(x => x.TaskSeq == taskSeq).ToArray();
            report.WorkOrderReturns = ctx.MobileWorkOrderReturns.Where(x => x.TaskSeq == taskSeq).ToArray();

            if (includeChildren)
            {
                var childWorkOrderNumbers = new List<long>();
                // GetChildWorkorderNumbersForPrint fills the list for the work task's work order
                // number.
                GetChildWorkorderNumbersForPrint(ctx, workTask.WoNo, ref childWorkOrderNumbers);
                report.ChildReportObjects = new List<EiReportObject>();
                // All mobile work orders are loaded and kept only when their work order is in the
                // child list and both task and execution instance are set, so the .Value reads
                // below cannot fail.
                foreach (var child in ctx.MobileWorkOrders.ToArray().Where(x => x.WoNo != null && childWorkOrderNumbers.Contains(x.WoNo.Value) && x.TaskSeq != null && x.ExecutionInstanceSeq != null))
                {
                    var childReport = new EiReportObject();
                    // Each child report is built on the same context with includeChildren false,
                    // so it collects no children of its own.
                    GetExecutionInstanceReportObjectDetail(child.ExecutionInstanceSeq.Value, child.TaskSeq.Value, childReport, ctx, false);
                    // A child whose work task was not found comes back with no execution instance
                    // and is left out.
                    if (childReport.ExecutionInstance != null)
                    {
                        report.ChildReportObjects.Add(childReport);
                    }
                }
            }

            // Calculated fields are set up only once all parts of the report are filled.
            report.SetupCalculatedFieldData(_userInfo);
        }
    }
}
