/*
 * Round-trips an analysis's CubeFormat through BinaryFormatter and DataService, then checks the
 * measure format view model and the parameter wrapper. PrepareToSave writes the bytes that
 * SaveAnalysis stores, and GetCubeFormat reads them back from GetAnalysisWithData. Both use
 * MemoryStreamSurrogate.Selector, so the layout streams pass through the same surrogate in each
 * direction. Reading goes through DeserializationBinder. Writing uses a binder only when the test
 * passes one, as the retired-format case does.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using DevExpress.DataAccess;
using HeaderParameter = DevExpress.DataAccess.Json.HeaderParameter;
using DevExpress.DataAccess.Sql;
using DevExpress.Xpf.PivotGrid;
using Weldemex.BI.Adhoc;
using Weldemex.BI.Adhoc.View;
using Weldemex.BI.Adhoc.ViewModel;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.UserControls;
using Xunit;

namespace Weldemex.BI.Tests
{
    /// <summary>
    /// Ad-hoc analyses (011) behind the licence: what an analysis keeps (CubeFormat) saved and opened through DataService on the
    /// shared database, the measure format rules and edited parameters. PivotGridUC, whose save makes the CubeFormat, is a WPF
    /// control: the test serialises a hand-built CubeFormat in its place, as PrepareToSave and GetCubeFormat do, and asserts only
    /// what DataService and the saved format keep.
    /// </summary>
    [Collection("desktop")]
    public class AdhocTests
    {
        /// <summary>
        /// Fixture of the "desktop" collection, given to the constructor by xUnit.
        /// </summary>
        private readonly DesktopDatabase database;

        public AdhocTests(DesktopDatabase database) => this.database = database;

        /// <summary>
        /// A null binder leaves the formatter on its default type names. A binder that renames a
        /// type changes only what is written into the bytes.
        /// </summary>
        private static byte[] PrepareToSave(CubeFormat cubeFormat, SerializationBinder binder = null)
        {
            using var stream = new MemoryStream();
            new BinaryFormatter { Binder = binder, SurrogateSelector = MemoryStreamSurrogate.Selector }.Serialize(stream, cubeFormat);
            // ToArray copies the whole buffer whatever the position, so it can be called after
            // Serialize has left the stream at its end.
            return stream.ToArray();
        }

        /// <summary>
        /// Reads analysis.AnalysisData.Data, so it needs an Analysis loaded with its data, as
        /// GetAnalysisWithData returns it.
        /// </summary>
        private static CubeFormat GetCubeFormat(Analysis analysis) => (CubeFormat)new BinaryFormatter { Binder = new DeserializationBinder(), SurrogateSelector = MemoryStreamSurrogate.Selector }
            .Deserialize(new MemoryStream(analysis.AnalysisData.Data));

        [Fact]
        public void SavedAnalysisOpensWithItsTableParametersCalculatedMeasuresFormatsAndLayouts()
        {
            // Signs a fresh user in with the two AN_ symbols before any DataService call.
            DesktopDatabase.SignedIn(database.CreateUser("adhoc"), new[] { SymbolType.AN_PODGLAD, SymbolType.AN_EDYCJA });
            var dataSource = DesktopDatabase.NewDataSource("Sprzedaż");
            // Fills one member of each kind a saved analysis keeps: parameter, calculated measure,
            // field format, custom summaries, pivot layout stream and chart layouts. Each one gets
            // an assertion after reading back.
            var cubeFormat = new CubeFormat
            {
                Table = "Zamówienia",
                Parameters = new List<DsParameter> { new DsParameter(new QueryParameter("Rok", typeof(int), 2024)) },
                CalculatedMeasures = new List<CalculatedMeasure> { new CalculatedMeasure { Name = "Marza", FieldName = "Marza", Expression = "[fieldKwota] - [fieldKoszt]", UnboundType = FieldUnboundColumnType.Decimal, FormatString = "p2", Visible = true } },
                Formats = { new CustomFieldFormat { FieldName = "Kwota", Alias = "Kwota", FormatMeasure = FormatMeasure.ShowInThousands, Mask = "#,##0.00 zł" } },
                CustomSummaries = new Dictionary<string, List<FieldSummaryType>> { ["Miasto"] = new List<FieldSummaryType> { FieldSummaryType.Custom, FieldSummaryType.Sum } },
                PivotLayout = new MemoryStream(new byte[] { 1, 2, 3 }),
                ChartsLayout = new List<KeyValuePair<string, MemoryStream>> { new KeyValuePair<string, MemoryStream>("XYZ2D", new MemoryStream(new byte[] { 4, 5 })) }
            };
            // The test reads analysis.Id after the save, so it relies on SaveAnalysis writing the
            // new id into the object it was given.
            var analysis = new Analysis { DataSourceId = dataSource.Id };
            DataService.SaveAnalysis(analysis, "Marża 2024", PrepareToSave(cubeFormat));

            // Loads the analysis again by id, so the bytes checked are those stored, not those
            // just built.
            var opened = DataService.GetAnalysisWithData(analysis.Id);
            // CubeFormat is disposable and holds streams, so the read copy is disposed at the end
            // of the test.
            using var read = GetCubeFormat(opened);
            Assert.Equal("Zamówienia", read.Table);
            var parameter = read.Parameters.Single().GetQueryParameter();
            // The value is boxed to object so that one tuple comparison checks name, type and
            // value together.
            Assert.Equal(("Rok", typeof(int), (object)2024), (parameter.Name, parameter.Type, parameter.Value));
            var measure = read.CalculatedMeasures.Single();
            Assert.Equal(("[fieldKwota] - [fieldKoszt]", FieldUnboundColumnType.Decimal, "p2"), (measure.Expression, measure.UnboundType, measure.FormatString));
            Assert.Equal(FormatMeasure.ShowInThousands, read.Formats.Single().FormatMeasure);
            // The list comparison is ordered, so Custom must still come before Sum after reading
            // back.
            Assert.Equal(new[] { FieldSummaryType.Custom, FieldSummaryType.Sum }, read.CustomSummaries["Miasto"]);
            // The layout bytes 1, 2, 3 come back only if the MemoryStream surrogate works on both
            // sides.
            Assert.Equal(new byte[] { 1, 2, 3 }, read.PivotLayout.ToArray());
            Assert.Equal(new byte[] { 4, 5 }, read.ChartsLayout.Single(x => x.Key == "XYZ2D").Value.ToArray());

            // an analysis that holds the retired measure format opens, although that format's assembly is no longer deployed
            cubeFormat.Parameters.Single().Value = new CustomMeasureFormat { FieldName = "Kwota", Mask = "#,##0" };
            // Reuses the same Analysis and id, so the next read gets the bytes written under the
            // retired assembly name.
            DataService.SaveAnalysis(analysis, "Marża 2024", PrepareToSave(cubeFormat, new RetiredMeasureFormatBinder()));
            using var old = GetCubeFormat(DataService.GetAnalysisWithData(analysis.Id));
            // Only the table is checked: the point is that deserialising the renamed type does not
            // throw.
            Assert.Equal("Zamówienia", old.Table);
        }

        /// <summary>Writes the measure format under an assembly that is no longer deployed, as old analyses hold it.</summary>
        private sealed class RetiredMeasureFormatBinder : SerializationBinder
        {
            /// <summary>
            /// Returning null in both out parameters leaves the formatter on the type's own names.
            /// Only CustomMeasureFormat gets another assembly, and its type name stays as it is.
            /// </summary>
            public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                assemblyName = serializedType == typeof(CustomMeasureFormat) ? "Weldemex.BI.Adhoc.MeasureFormats" : null;
                typeName = null;
            }

            /// <summary>
            /// This binder is used only for writing, and a null here leaves type lookup to the
            /// formatter.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName) => null;
        }

        [Fact]
        public void MeasureFormatMakesTheMaskAndShowsThousands()
        {
            // Starts from a saved format with mask "n2". The setters below rebuild Mask from
            // Format, separator, decimals and symbol.
            var format = new MeasureFormatViewModel.FieldFormat(new CustomFieldFormat { FieldName = "Kwota", Alias = "Kwota", Decimals = 2, Mask = "n2" });
            format.Format = FormatType.Currency;
            format.UseThousandthSeparator = true;
            format.Symbol = Symbol.Alias.Single(x => x.Value == "€");
            // Currency with separator and 2 decimals: "#,##0" plus ".00", then a space and the
            // chosen symbol.
            Assert.Equal("#,##0.00 €", format.Mask);
            Assert.True(format.CanChangeSymbol);

            format.Format = FormatType.Percentage;
            format.UseThousandthSeparator = false;
            format.Decimals = 0;
            // Percentage without separator and with 0 decimals gives "###0 %". A percentage does
            // not let the symbol change.
            Assert.Equal("###0 %", format.Mask);
            Assert.False(format.CanChangeSymbol);

            format.ShowInThousands = true;
            // Compared to 10 decimal places.
            Assert.Equal(1.0005, format.ExampleValue, 10);
            // Converting back gives FormatMeasure.ShowInThousands, and the caption becomes the
            // alias followed by "tys.".
            var saved = new CustomFieldFormat(format);
            Assert.Equal(("###0 %", FormatMeasure.ShowInThousands, "Kwota tys."), (saved.Mask, saved.FormatMeasure, saved.GetFieldCaption()));
            // ShowInThousands is read back from FormatMeasure when a saved format is opened again.
            Assert.True(new MeasureFormatViewModel.FieldFormat(saved).ShowInThousands);
        }

        [Fact]
        public void EditedParametersKeepTheirKindAndExpressionsStayExpressions()
        {
            // An Expression value makes the wrapper an expression, and DisplayText shows its
            // ExpressionString.
            var from = new SmParameter(new QueryParameter("Od", typeof(Expression), new Expression { ExpressionString = "Today()", ResultType = typeof(DateTime) }));
            Assert.True(from.IsExpression);
            Assert.Equal("Today()", from.DisplayText);
            // Editing the text rewrites only ExpressionString. GetDevExpressParameter still
            // returns a QueryParameter whose Expression keeps ResultType DateTime.
            from.DisplayText = "AddDays(Today(), -7)";
            var value = Assert.IsType<Expression>(Assert.IsType<QueryParameter>(from.GetDevExpressParameter()).Value);
            Assert.Equal(("AddDays(Today(), -7)", typeof(DateTime)), (value.ExpressionString, value.ResultType));

            // A plain header value is not an expression, so DisplayText becomes the value, and the
            // parameter stays a HeaderParameter.
            var token = new SmParameter(new HeaderParameter("Token", typeof(string), "a")) { DisplayText = "b" };
            Assert.False(token.IsExpression);
            Assert.Equal("b", Assert.IsType<HeaderParameter>(token.GetDevExpressParameter()).Value);
        }
    }
}
