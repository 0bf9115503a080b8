/*
 * Gives the wizard a parameter service that has no parameters. The parameter list and both strings
 * are empty, creation is reported as unavailable, CreateParameter returns null, and AddParameter
 * keeps nothing.
 */
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Data;

namespace Weldemex.BI.Data
{
    public class DataSourceWizardParameterService : IParameterService
    {
        public string AddParameterString => string.Empty;

        public string CreateParameterString => string.Empty;

        public bool CanCreateParameters => false;

        public System.Collections.Generic.IEnumerable<DevExpress.Data.IParameter> Parameters => new System.Collections.Generic.List<DevExpress.Data.IParameter>();

        public void AddParameter(DevExpress.Data.IParameter parameter)
        {
        }

        public IParameter CreateParameter(System.Type type)
        {
            return null;
        }
    }
}
