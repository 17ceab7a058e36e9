/*
 * Result envelope for API calls: a new result starts successful, and assigning any non-null Error
 * flips IsSuccess to false. BaseResult<T> adds a typed payload, and NullResult marks calls whose
 * response body is not read.
 */
using System;

namespace Brimerel.Adapt.BaseModel
{
    [Serializable]
    public class BaseResult : BaseResultRoot
    {
    }

    public class BaseResult<T> : BaseResultRoot
    {
        public T Result { get; set; }
    }

    [Serializable]
    public class BaseResultRoot
    {
        public BaseResultRoot()
        {
            IsSuccess = true;
        }

        public bool IsSuccess { get; set; }

        string _error;
        public string Error
        {
            get => _error;
            set
            {
                _error = value;
                if (value != null) IsSuccess = false;
            }
        }
        public string ErrorDetail { get; set; }
        public System.Net.HttpStatusCode? StatusCode { get; set; }
        public string ReasonPhrase { get; set; }        
        public Exception Exception { get; set; }
        public int SentContentSize { get; set; }
        public double Elapsed { get; set; }
        /// <summary>
        /// Copies the status and error fields, but not Result, SentContentSize or Elapsed.
        /// IsSuccess is copied last: with a successful source and prefix "Login", target.Error
        /// becomes "Login; ", which the setter marks as failed until IsSuccess true is copied over
        /// it.
        /// </summary>
        public void CopyTo(BaseResultRoot target, string errorPrefix = null)
        {
            target.StatusCode = StatusCode;
            target.ReasonPhrase = ReasonPhrase;
            target.Error = errorPrefix != null ? errorPrefix + "; " + Error : Error;
            target.Exception = Exception;
            target.ErrorDetail = ErrorDetail;
            target.IsSuccess = IsSuccess;
        }
    }

    public class NullResult
    {
    }
}
