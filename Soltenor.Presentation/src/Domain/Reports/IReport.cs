/*
 * Disposable report over a FlexCel ExcelFile workbook, with its type and saving to a file,
 * optionally opening it afterwards.
 */
using System;
using FlexCel.Core;

namespace Soltenor.Presentation.Domain.Reports
{
    public interface IReport : IDisposable
    {
        ReportType Type { get; }

        ExcelFile WorkBook { get; }

        void Save(string fileName, bool openAfterSaving);
    }
}
