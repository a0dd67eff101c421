using System;
using System.Net.Http;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Json;

namespace InsuranceApp
{
    //Handler of ServerCommunication's events
    delegate void NotificationEventHandler(Object sender, EventArgs e);

    class ServerCommunication
    {
        /// <summary>
        /// Request paths are appended directly, so the base URL must end with a slash.
        /// </summary>
        string url_base;
        string userName;
        string password;
        string error;

        InsuranceData data;
        HttpClient client;
        ReturnData ret_data;
        IdData id_data;    
        
        public ServerCommunication()
        {
            //INSURANCE_SERVER_URL, when set, points the app at another server, e.g. http://127.0.0.1:5080/
            url_base = Environment.GetEnvironmentVariable("INSURANCE_SERVER_URL") ?? "http://203.0.113.51/";
            userName = "<USERNAME>";
            password = "<PASSWORD>";

            client = new HttpClient();

            string auth = userName + ":" + password;
            string auth_encoded = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(auth));
            // Set once on the shared client, so every request sends the same Basic credentials,
            // built as base64 of UTF-8 "user:password".
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", auth_encoded);
        }

        public void resetData()
        {
            data = null;
            ret_data = null;
            id_data = null;
            error = string.Empty;
        }

        /// <summary>
        /// If the InsuranceData constructor throws, data keeps its previous value and only
        /// ErrorEvent is raised.
        /// </summary>
        public void saveData(string postalCode, string address, string area, string buildYear, string insuranceStartDate, string houseType, string billingPeriod, string currency)
        {           
            //Save input data received from UI to InsuranceData class object
            try
            {
                data = new InsuranceData(postalCode, address, area, buildYear, insuranceStartDate, houseType, billingPeriod, currency);
            }
            catch
            {
                error = "Data input";
                OnError(EventArgs.Empty);
            }   
        }

        public string getPrice()
        {
            try
            {
                // A null ret_data, from no calculation or a reset, throws here and is reported as
                // "Error" rather than propagated.
                return ret_data.price.getPrice();
            }
            catch
            {
                return "Error";
            }
        }

        public string getId()
        {
            try
            {
                return id_data.id;
            }
            catch
            {
                return "Error";
            }
        }

        public string getCurrency()
        {
            try
            {
                return ret_data.price.getCurrency();
            }
            catch
            {
                // Returns empty rather than "Error", so a missing currency shows as nothing beside
                // the price.
                return string.Empty;
            }
        }

        public string getError()
        {
            try
            {
                 return error;
            }
            catch
            {
                return "Error in finding error";
            }
        }

        public event NotificationEventHandler NotificationEvent;
        public event NotificationEventHandler ConfirmationEvent;
        public event NotificationEventHandler DeletionEvent;
        public event NotificationEventHandler ErrorEvent;


        //Called when data has been received from the server, send notification to UI
        protected virtual void OnNotification(EventArgs e)
        {
            // With no subscriber the event field is null, so raising is skipped instead of
            // throwing.
            if (NotificationEvent != null)
            {
                NotificationEvent(this, e);
            }
        }

        //Called when application has been received from the server, send confirmation to UI
        protected virtual void OnConfirmation(EventArgs e)
        {
            if (ConfirmationEvent != null)
            {
                ConfirmationEvent(this, e);
            }
        }

        //Called when application has been removed on the server, send message to UI
        protected virtual void OnDelete(EventArgs e)
        {
            if (DeletionEvent != null)
            {
                DeletionEvent(this, e);
            }
        }

        //Called when an error occurs, send error notification to UI
        protected virtual void OnError(EventArgs e)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(this, e);
            }
        }

        //Send data to server and receive result
        public async void calculateInsurance()
        {
            //An answer that can't be read leaves no older price behind
            ret_data = null;
            try
            {
                // async void cannot be awaited by the caller, so every failure here must be caught
                // and reported through ErrorEvent.
                string api = url_base + @"sellertool/prices";

                //Serialize data to be sent to the server
                DataContractJsonSerializer dataSerializer = new DataContractJsonSerializer(typeof(InsuranceData));
                MemoryStream memoryStream = new MemoryStream();
                    dataSerializer.WriteObject(memoryStream, data);
                    string data_string = Encoding.UTF8.GetString(memoryStream.ToArray(), 0, (int)memoryStream.Length);
                var content = new StringContent(data_string, Encoding.UTF8, "application/json");

                //Send data asynchronously to server
                using (HttpResponseMessage response = await client.PostAsync(api, content))
                using (Stream stream = await response.Content.ReadAsStreamAsync())
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ReturnData));
                    try
                    {
                        // If this read fails, ret_data stays null. The check below then suppresses
                        // the price notification, so the UI gets only the error.
                        ret_data = (ReturnData)serializer.ReadObject(stream);
                    }
                    catch
                    {
                        error = "Server communication";
                        OnError(EventArgs.Empty);
                    }
                    if (ret_data != null)
                        OnNotification(EventArgs.Empty);
                }
            }
            catch
            {
                // Reached for network failures, such as an unreachable host, as well as errors
                // while building the request.
                error = "Server communication";
                OnError(EventArgs.Empty);
            }
        }

        //Send order data to server and receive result
        public async void orderInsurance(string name, string surName, string validTo)
        {
            string api = url_base + @"sellertool/applications";

            //Compose data to be sent to the server regarding the order of the insurance
            if (ret_data != null)
            {
                OrderData order_data = new OrderData(name, surName, validTo, ret_data);

                //Serialize data to be sent to the server
                DataContractJsonSerializer orderSerializer = new DataContractJsonSerializer(typeof(OrderData));
                MemoryStream memoryStream = new MemoryStream();
                orderSerializer.WriteObject(memoryStream, order_data);
                string data_string = Encoding.UTF8.GetString(memoryStream.ToArray(), 0, (int)memoryStream.Length);
                var content = new StringContent(data_string, Encoding.UTF8, "application/json");

                //Send data asynchronously to server
                try
                {
                    using (HttpResponseMessage response = await client.PostAsync(api, content))
                    using (Stream stream = await response.Content.ReadAsStreamAsync())
                    {
                        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(IdData));
                        try
                        {
                            id_data = (IdData)serializer.ReadObject(stream);
                        }
                        catch
                        {
                            error = "Server communication";
                            OnError(EventArgs.Empty);
                        }
                        // Confirmation fires whenever an ID is held, not only when this read
                        // succeeded.
                        if(id_data != null)
                            OnConfirmation(EventArgs.Empty);
                    }
                }
                catch
                {
                    error = "Server communication";
                    OnError(EventArgs.Empty);
                }
            }
            else
            {
                error = "Data";
                OnError(EventArgs.Empty);
            }
        }

        //Send delete data to server and receive result
        public async void deleteInsurance()
        {
            //Send and receive data only when ID is available
            try
            {
                // Without an ID from a previous order there is nothing to delete, and no event is
                // raised.
                if (id_data != null)
                { 
                    string api = url_base + @"sellertool/applications/" + id_data.id;

                    //A delete that the server refuses is an error and keeps the ID, so it can be tried again
                    using (HttpResponseMessage deleted = await client.DeleteAsync(api))
                        deleted.EnsureSuccessStatusCode();
                    string resultString;
                    // The same URL is read back after the delete; an empty body is taken as proof
                    // that the application is gone.
                    using (HttpResponseMessage readyCheck = await client.GetAsync(api))
                        resultString = await readyCheck.Content.ReadAsStringAsync();

                    // The ID is dropped before the check, so a non-empty body raises no event and
                    // leaves no ID for a retry.
                    id_data = null;

                    if (resultString.Length == 0)
                        OnDelete(EventArgs.Empty);
                }
            }
            catch
            {
                error = "Delete";
                OnError(EventArgs.Empty);
            }
        }
    }
}
