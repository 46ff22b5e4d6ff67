using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Answers, from the CompanyDivisionEffectiveInfo rows, whether a company counts as a division
    /// at a period end date. Companies without a row get no answer (null), so the caller falls
    /// back to the company's own IsDivision flag.
    /// </summary>
    public class CompanyDivisionClassifier
    {
        private readonly Dictionary<int, CompanyDivisionEffectiveInfo> _infoByCompanyId;

        public CompanyDivisionClassifier(IEnumerable<CompanyDivisionEffectiveInfo> companyDivisionEffectiveInfos)
        {
            // CompanyId is the table key, so there is at most one row per company.
            _infoByCompanyId = companyDivisionEffectiveInfos.ToDictionary(x => x.CompanyId);
        }

        public bool? IsDivision(int companyId, DateTime endDate)
        {
            return _infoByCompanyId.TryGetValue(companyId, out var info) ? info.IsDivision(companyId, endDate) : (bool?)null;
        }
    }
}
