/*
 * Wraps a JSON reply from the server. Init stores the raw text, deserializes it into a top-level
 * dictionary and reads its "result" flag. Only when that flag is false does it also try to read an
 * error code and description. The item accessors need Init to have succeeded, because the
 * dictionary is built there, and every failure surfaces as a TransportException.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Garsatra.Transport
{
    public class ServerStandardAnswer
    {
        private const string ErrorKey = "error";
        private const string ErrorDescriptionKey = "error_description";
        /// <summary>
        /// Sentinel meaning no usable error code was read; IsErrorCodeValid compares against it.
        /// </summary>
        public const int InvalidErrorCode = -1000;
        
        private bool isSucceded;
        private Dictionary<string, object> answer;
        private int errorCode = InvalidErrorCode;
        private string errorDescription = string.Empty;
        private string originalJsonAnswer = string.Empty;

        public void Init(string jsonData)
        {
            try
            {
                // Stored before parsing, so OriginalAnswer still holds the raw text when parsing
                // throws.
                originalJsonAnswer = jsonData;
                ParseResult();
            }
            catch (Exception e)
            {
                throw new TransportException(string.Format("Failed to itin answer: {0}",e.Message), e);
            }
        }

        #region Items
        public T GetItem<T>(string itemName)
        {
            try
            {
                // Suits top-level scalars: a JSON number arrives as long and converts to int. A
                // missing key, an out-of-range value or a nested object throws, and the exception
                // is wrapped.
                return (T)Convert.ChangeType(answer[itemName], typeof(T));
            }
            catch (Exception e)
            {
                throw new TransportException(string.Format("Failed to get answer item: {0}", e.Message), e);
            }
        }

        public T GetItemWithParsing<T>(string itemName)
        {
            try
            {
                // For nested objects or arrays, the stored value is turned back into JSON text and
                // deserialized into T.
                return JsonConvert.DeserializeObject<T>(answer[itemName].ToString());
            }
            catch (Exception e)
            {
                throw new TransportException(string.Format("Failed to get answer item: {0}", e.Message), e);
            }
        }

        #endregion

        #region Result

        public bool IsSucceded
        {
            get
            {
                return isSucceded;
            }		
        }

        #endregion

        #region Error

        public int ErrorCode
        {
            get
            {
                return errorCode;
            }		
        }

		public bool IsErrorCodeValid
		{
			get
			{
				return errorCode != InvalidErrorCode;
			}
		}

        public string ErrorDescription
        {
            get
            {
                return errorDescription;
            }		
        }
        #endregion

        public string OriginalAnswer
        {
            get
            {
                return originalJsonAnswer;
            }
        }

        #region Parsing

        private void ParseResult()
        {
            answer = (Dictionary<string, object>)JsonConvert.DeserializeObject(originalJsonAnswer, typeof(Dictionary<string, object>));
            DetermineResult();
        }

        private void DetermineResult()
        {
            string result = answer["result"].ToString();
            // A JSON boolean prints as "True" or "False", which bool.Parse accepts. A missing key
            // or a value such as 1 throws, and Init wraps the exception.
            isSucceded = bool.Parse(result);
            if (!isSucceded)
            {
                GetError();
                GetErrorDescription();
            }
        }

        private void GetError()
        {
            try
            {
                // Failures are swallowed, so a failed reply without a usable code keeps the -1000
                // sentinel; the description likewise stays empty.
                errorCode = GetItem<int>(ErrorKey);
            }
            catch (TransportException) { }
        }

        private void GetErrorDescription()
        {
            try
            {
                errorDescription = GetItem<string>(ErrorDescriptionKey);
            }
            catch (TransportException) { }
        }
        #endregion
    }
}
