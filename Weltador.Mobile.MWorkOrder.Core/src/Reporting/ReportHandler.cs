/*
 * Builds an HTML report for one work task from a Mustache template embedded in the assembly. The
 * data handler fills an EiReportObject, and pictures are then attached to it as Base64 strings. A
 * subclass supplies the picture bytes through GetPictureDataAsync. GetWorkOrderHtmlReportAsync is
 * the entry point, and PopulateReportPictures is its helper.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Mustache;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Mustache;

namespace Weltador.Mobile.MWorkOrder.Core.Reporting
{
  public abstract class ReportHandler : IReportHandler
  {
    #region Private Constants

    private const string SeparateHtmlReport = "SeparateReport.html";
    private const string RouteHtmlReport = "RouteReport.html";

    #endregion Private Constants

    #region Private Members

    private readonly IDataHandler _data;

    #endregion Private Members

    /// <summary>
    /// Returns the image bytes for one picture row. PopulateReportPictures skips the row when this
    /// returns null or throws.
    /// </summary>
    protected abstract Task<byte[]> GetPictureDataAsync(MobileWorkOrderPictureRow pictureRow);

    #region Constructor

    protected ReportHandler(IDataHandler data)
    {
      _data = data;
    }

    #endregion Constructor

    public async Task<string> GetWorkOrderHtmlReportAsync(WorkTask wt)
    {
      string templateFileContent;
      var templateFileName = SeparateHtmlReport;

      //load and read template
      var assembly = typeof(ReportHandler).GetTypeInfo().Assembly;
      // The resource name is the assembly name followed by the Reporting.ReportTemplates folder
      // path, so the template has to be embedded under that name.
      var stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".Reporting.ReportTemplates." + templateFileName);
      using (var sr = new System.IO.StreamReader(stream))
      {
        templateFileContent = await sr.ReadToEndAsync();
      }

      //get populated object
      var reportObj = new EiReportObject();
      // The data handler fills reportObj in place. A false result returns null before pictures are
      // loaded or anything is rendered. A missing ExecutionInstanceSeq is passed as 0.
      if (!await _data.GetExecutionInstanceReportObject(wt.ExecutionInstanceSeq.GetValueOrDefault(), wt.TaskSeq, reportObj))
        return null;

      //image data
      await PopulateReportPictures(wt.TaskSeq, reportObj);

      //Create generator and register tags
      var generator = new FormatCompiler();
      // Lets the template use a translate tag alongside the standard Mustache tags.
      generator.RegisterTag(new TranslateTagDefinition("translate"));

      //populate output string
      return generator.Compile(templateFileContent).Render(reportObj);
    }

    private async Task PopulateReportPictures(long taskSeq, EiReportObject reportObj)
    {
      var pictureItems = new List<PictureItem>();
      var pictures = await _data.GetPictureRowsAsync(taskSeq);
      foreach (var pictureRow in pictures)
      {
        try
        {
          var pictureData = await GetPictureDataAsync(pictureRow);
          if (pictureData == null)
            continue;

          // Alt and Description both take the row description. The bytes become a Base64 string
          // the template can embed.
          pictureItems.Add(new PictureItem
          {
            Alt = pictureRow.Description,
            Description = pictureRow.Description,
            Picture = Convert.ToBase64String(pictureData)
          });
        }
        catch (Exception)
        {
          // ignore
        }
      }

      // The list is empty when the task has no pictures or no picture yielded bytes.
      reportObj.Pictures = pictureItems;
    }

    private class PictureItem
    {
      #region Public Properties

      public string Alt { get; set; }
      public string Description { get; set; }
      public string Picture { get; set; }

      #endregion Public Properties
    }
  }
}
