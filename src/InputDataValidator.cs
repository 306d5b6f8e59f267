using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Wrench_Utilities
{
    /// <summary>
    /// Checks the data annotations of every property of an input contract.
    /// </summary>
    public class InputDataValidator
    {
        public bool TryValidateObject(object oInstance, ICollection<ValidationResult> lstResults, IDictionary<object, object> dicItems)
        {
            return Validator.TryValidateObject(oInstance, new ValidationContext(oInstance, dicItems), lstResults, true);
        }
    }
}
