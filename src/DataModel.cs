/*
 * Defines the serialized shapes for pricing and ordering. InsuranceData carries the property
 * details to be priced, and ReturnData wraps the PriceData answer under "price". OrderData reuses
 * that ReturnData as its pricingParameters, alongside the holder's name and validity date. IdData
 * and ErrorData receive an id or an error body. Every non-nested value is held as a string, so no
 * parsing or format checks happen in these types.
 */
using System.Runtime.Serialization;

namespace InsuranceApp {
    [DataContract]
    class InsuranceData {
        /// <summary>
        /// Without a Name, each member is written under its field name, such as postalCode. Order
        /// fixes the sequence 0 to 7 in the output, and the private fields are still serialized
        /// because DataMember marks them.
        /// </summary>
        [DataMember(Order = 0)]
        private string postalCode;

        [DataMember(Order = 1)]
        private string address;

        [DataMember(Order = 2)]
        private string area;

        [DataMember(Order = 3)]
        private string buildYear;

        [DataMember(Order = 4)]
        private string insuranceStartDate;

        [DataMember(Order = 5)]
        private string houseType;

        [DataMember(Order = 6)]
        private string billingPeriod;

        [DataMember(Order = 7)]
        private string currency;

        public InsuranceData() { }
        /// <summary>
        /// All eight values are stored as given, with no validation. The class exposes no getters,
        /// so its data is only read back through serialization.
        /// </summary>
        public InsuranceData(string setPostalCode, string setAddress, string setArea, string setBuildYear, string setInsuranceStartDate, string setHouseType, string setBillingPeriod, string setCurrency) {
            postalCode = setPostalCode;
            address = setAddress;
            area = setArea;
            buildYear = setBuildYear;
            insuranceStartDate = setInsuranceStartDate;
            houseType = setHouseType;
            billingPeriod = setBillingPeriod;
            currency = setCurrency;
        }
    }

    [DataContract]
    class PriceData {
        /// <summary>
        /// Each wire name equals its field name, and the explicit Name keeps it fixed even if a
        /// field is renamed.
        /// </summary>
        [DataMember(Name = "price")]
        public string price;
        [DataMember(Name = "currency")]
        public string currency;
        [DataMember(Name = "billingPeriod")]
        public string billingPeriod;

        public string getPrice() {
            return price;
        }

        public string getCurrency() {
            return currency;
        }

        public string getBillingPeriod() {
            return billingPeriod;
        }

        public PriceData() { }

        public PriceData(string setPrice, string setCurrency, string setBillingPeriod) {
            price = setPrice;
            currency = setCurrency;
            billingPeriod = setBillingPeriod;
        }

    }

    /// <summary>
    /// The prices answer, {"price":{...}}, sent back as an order's pricingParameters.
    /// </summary>
    [DataContract]
    class ReturnData {
        [DataMember(Name = "price")]
        public PriceData price;

        public ReturnData() { }
    }

    [DataContract]
    class OrderData {

        [DataMember(Order = 0)]
        private string name;

        [DataMember(Order = 1)]
        private string surName;

        [DataMember(Order = 2)]
        private string validTo;

        /// <summary>
        /// Passing the deserialized ReturnData here unchanged makes the order carry the same price,
        /// currency and billing period that were quoted.
        /// </summary>
        [DataMember(Order = 3)]
        private ReturnData pricingParameters;

        public OrderData(string setName, string setSurName, string setValidTo, ReturnData returnData) {
            name = setName;
            surName = setSurName;
            validTo = setValidTo;
            pricingParameters = returnData;
        }
    }

    [DataContract]
    class IdData {
        [DataMember(Name = "id")]
        public string id;

        public IdData() { }
    }

    [DataContract]
    class ErrorData {
        /// <summary>
        /// Every field, status included, is declared as a string, so callers compare or display
        /// these values as text.
        /// </summary>
        [DataMember(Name = "timestamp")]
        public string timestamp;
        [DataMember(Name = "status")]
        public string status;
        [DataMember(Name = "error")]
        public string error;
        [DataMember(Name = "exception")]
        public string exception;
        [DataMember(Name = "message")]
        public string message;
        [DataMember(Name = "path")]
        public string path;

        public ErrorData() { }
    }
}
