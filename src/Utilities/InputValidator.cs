/*
 * Checks a ProfileInput against the required-field settings in InputField and a few server
 * lookups, and reports the outcome through ref parameters. Each Validate* method only ever sets
 * valid to false and overwrites failMessage. InputIsValid can therefore chain them over one shared
 * flag, and the message left at the end comes from the last failing check in its call order.
 * InputField must hold an entry for every ReqType looked up before validation starts, because the
 * dictionary indexer throws on a missing key. The phone and card checks block the calling thread
 * on SharedClient network calls, and the phone check also reads a saved number from
 * DeviceSpecRepository.
 */
using Android.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using TemplateApp.Models;
using TemplateApp.SqliteEntities;
using TemplateApp.SqliteRepositories;
using TemplateApp.WebClients;

namespace TemplateApp.Utilities
{
    public static class InputValidator
    {
        /// <summary>
        /// The caller fills this before validation. For each key, IsRequired decides whether an
        /// empty value fails. The keys read here are FirstName, LastName, Address1, City, State,
        /// ZipCode, PhoneNumber, EmailAddress, BirthMonth and BirthDay.
        /// </summary>
        public static Dictionary<ReqType, RegistrationField> InputField { get; set; }


        /// <summary>
        /// The order matters. Phone runs first, so its server lookup is skipped only if its own
        /// required check fails. The card check runs last, so its message wins over every other
        /// failure. tgtProgramId receives the program the card belongs to.
        /// </summary>
        public static bool InputIsValid(ProfileInput data, ref string failMessage, ref int tgtProgramId)
        {
            bool valid = true;            
            
            ValidatePhoneNumber(data.PhoneNumber, ref valid, ref failMessage);
            ValidateZipCode(data.Zip, ref valid, ref failMessage);
            ValidateState(data.State, ref valid, ref failMessage);
            ValidateCity(data.City, ref valid, ref failMessage);
            ValidateAddress(data.Address, ref valid, ref failMessage);
            ValidateGender(data.Gender, ref valid, ref failMessage);
            // Null birth parts become empty strings, so they are handled as missing rather than
            // throwing.
            ValidateBirthDate(data.BirthDay ?? "", data.BirthMonth ?? "", ref valid, ref failMessage);
            ValidateLastName(data.LastName, ref valid, ref failMessage);
            ValidateFirstName(data.FirstName, ref valid, ref failMessage);
            ValidateEmail(data.Email, ref valid, ref failMessage);
            
            // Runs whether or not earlier checks failed, so tgtProgramId is set in every case
            // except a non-numeric card number.
            ValidateCardNumber(data.CardNumber, ref valid, ref failMessage, ref tgtProgramId);



            return valid;
        }
        /// <summary>
        /// An empty card selects the default program and stays valid. A non-numeric card fails.
        /// Otherwise the server returns the card's program id, which must equal the primary id, or
        /// the secondary id when one is configured (above 0). Example: with primary 5 and secondary
        /// 0, a server answer of 7 is invalid; with secondary 7, it passes.
        /// </summary>
        public static void ValidateCardNumber(string cardNumber, ref bool valid, ref string failMessage, ref int tgtProgramId)
        {
            if (String.IsNullOrEmpty(cardNumber))
            {
                tgtProgramId = StaticUtilities.StaticProgramIdInt;
                return;
            }
            if (!StaticUtilities.IsNumeric(cardNumber))
            {
                valid = false;
                failMessage = "Card Number must be a Number";                
                return;
            }
            // Blocks the calling thread on a network call.
            tgtProgramId = SharedClient.SelectProgramIdByCardNumber(cardNumber).GetAwaiter().GetResult();
            if (tgtProgramId != StaticUtilities.StaticProgramIdInt)
            {
                if (StaticUtilities.StaticProgramIdSecondInt > 0)
                {
                    if (tgtProgramId != StaticUtilities.StaticProgramIdSecondInt)
                    {
                        valid = false;
                        failMessage = "Invalid Card Number";
                    }
                }
                else
                {
                    valid = false;
                    failMessage = "Invalid Card Number";
                }                
            }
        }            

        /// <summary>
        /// A missing email fails only when it is required. A non-empty email must also match the
        /// pattern below, even when the field is optional.
        /// </summary>
        public static void ValidateEmail(string email, ref bool valid, ref string failMessage)
        {
            if (InputField[ReqType.EmailAddress].IsRequired && string.IsNullOrEmpty(email))
            {
                valid = false;                
                failMessage = "Email Address is Required";
                return;
            }
            
            if (!string.IsNullOrEmpty(email))
            {
                string emailPtrn = @"([a-zA-Z0-9\—\–\-\\_\\.]+)@([a-zA-Z0-9\—\–\-\\_\\.]+)\.([a-zA-Z0-9]+)$";
                if (!Regex.IsMatch(email, emailPtrn))
                {
                    valid = false;
                    failMessage = "Email Address is not formatted correctly";                    
                }                
            }
        }

        public static void ValidateFirstName(string firstName, ref bool valid, ref string failMessage)
        {
            if (InputField[ReqType.FirstName].IsRequired && string.IsNullOrEmpty(firstName))
            {
                valid = false;                
                failMessage = "First Name is Required";
            }
        }

        public static void ValidateLastName(string lastName, ref bool valid, ref string failMessage)
        {
            if (InputField[ReqType.LastName].IsRequired && string.IsNullOrEmpty(lastName))
            {
                valid = false;
                failMessage = "Last Name is Required";
            }
        }

        /// <summary>
        /// Checks the month first, then the day. The days-per-month check runs only while valid is
        /// still true, which under InputIsValid also means every earlier field passed. At that
        /// point both parts are known to be numeric and in range, so Convert.ToInt32 cannot throw.
        /// Example: month "4" with day "31" falls to the default case and fails.
        /// </summary>
        public static void ValidateBirthDate(string birthDay, string birthMonth, ref bool valid, ref string failMessage)
        {
            ValidateBirthMonth(birthMonth, ref valid, ref failMessage);
            ValidateBirthDay(birthDay, ref valid, ref failMessage);
            if (valid && !string.IsNullOrEmpty(birthDay) && !string.IsNullOrEmpty(birthMonth))
            {
                switch (Convert.ToInt32(birthMonth))
                {
                    case 1:
                    case 3:
                    case 5:
                    case 7:
                    case 8:
                    case 10:
                    case 12:                        
                        if (Convert.ToInt32(birthDay) > 31)
                        {
                            valid = false;                            
                            failMessage = "Invalid Birth Day";
                        }
                        break;
                    // A birth date has no year, so February allows the 29th.
                    case 2:
                        if (Convert.ToInt32(birthDay) > 29)
                        {                            
                            valid = false;
                            failMessage = "Invalid Birth Day";
                        }
                        break;
                    // Any other month is held to 30 days.
                    default:
                        if (Convert.ToInt32(birthDay) > 30)
                        {                            
                            valid = false;
                            failMessage = "Invalid Birth Day";
                        }
                        break;
                }                
            }
        }
        /// <summary>
        /// An empty day passes unless it is required.
        /// </summary>
        public static void ValidateBirthDay(string birthDay, ref bool valid, ref string failMessage)
        {            
            if (string.IsNullOrEmpty(birthDay))
            {
                if (InputField[ReqType.BirthDay].IsRequired)
                {                   
                    valid = false;
                    failMessage = "Birth Day is Required";                    
                }
            }
            else
            {
                if (!StaticUtilities.IsNumeric(birthDay))
                {                    
                    valid = false;
                    failMessage = "Birth Day must be a Number";                    
                }
                // A non-numeric day also fails this length check if it is longer than two
                // characters, and the length message then overwrites the number message. A day
                // of 0 is rejected the same way.
                if (birthDay.Length > 2 || (StaticUtilities.IsNumeric(birthDay) && Convert.ToInt32(birthDay) < 1))
                {                    
                    valid = false;
                    failMessage = "Invalid Birth Day";                    
                }                
            }
        }

        /// <summary>
        /// Returns on the first failure, so a non-numeric month never reaches Convert.ToInt32. "01"
        /// passes, because it parses as 1.
        /// </summary>
        public static void ValidateBirthMonth(string birthMonth, ref bool valid, ref string failMessage)
        {            
            if (string.IsNullOrEmpty(birthMonth))
            {
                if (InputField[ReqType.BirthMonth].IsRequired)
                {
                    valid = false;
                    failMessage = "Birth Month is Required";
                    return;                    
                }
            }
            else
            {
                if (!StaticUtilities.IsNumeric(birthMonth))
                {                    
                    valid = false;
                    failMessage = "Birth Month must be a Number";                    
                    return;
                }
                // Only 1 to 12 pass this check.
                if (Convert.ToInt32(birthMonth) < 1 || Convert.ToInt32(birthMonth) > 12)
                {
                    valid = false;
                    failMessage = "Invalid Birth Month";                                        
                }        
            }
        }

        public static void ValidateGender(string gender, ref bool valid, ref string failMessage)
        {
        }

        /// <summary>
        /// Only Address1 is checked against the settings.
        /// </summary>
        public static void ValidateAddress(string address, ref bool valid, ref string failMessage)
        {
            if (InputField[ReqType.Address1].IsRequired && string.IsNullOrEmpty(address))
            {
                valid = false;
                failMessage = "Address is Required";                
                return;
            }
        }

        public static void ValidateCity(string city, ref bool valid, ref string failMessage)
        {
            if (InputField[ReqType.City].IsRequired && string.IsNullOrEmpty(city))
            {
                valid = false;                
                failMessage = "City is Required";                
            }
        }
        public static void ValidateState(string state, ref bool valid, ref string failMessage)
        {
            if (InputField[ReqType.State].IsRequired && string.IsNullOrEmpty(state))
            {
                valid = false;                
                failMessage = "State is Required";                
            }
        }
        public static void ValidateZipCode(string zipCode, ref bool valid, ref string failMessage)
        {
            if (InputField[ReqType.ZipCode].IsRequired && string.IsNullOrEmpty(zipCode))
            {
                valid = false;                
                failMessage = "Zip Code is Required";
            }
        }

        /// <summary>
        /// The required check comes first. The server lookup then runs only while valid is still
        /// true and the number differs from the one saved on the device, so re-entering the saved
        /// number skips the lookup.
        /// </summary>
        public static void ValidatePhoneNumber(string phoneNumber, ref bool valid, ref string failMessage)
        {            
            if (InputField[ReqType.PhoneNumber].IsRequired && string.IsNullOrEmpty(phoneNumber))
            {
                valid = false;
                failMessage = "Phone Number is Required";                
            }
            // If nothing is saved, the "-1" start value makes any entered number count as changed.
            string existingUserPhone = "-1";
            DeviceSpec pn = DeviceSpecRepository.ReadDeviceSpecByKeyName("UserPhoneNumber");
            if (pn != null)
            {
                existingUserPhone = pn.KeyValue;
            }
            if (phoneNumber != existingUserPhone && valid)
            {
                
                // The lookup key is the phone number, a "|", then the program id string. A null
                // phone contributes nothing before the separator.
                DataTable dt = SharedClient.ValidateCustomerAlternateId(phoneNumber+"|"+StaticUtilities.StaticProgramIdString).GetAwaiter().GetResult();
                // No matching row and more than one matching row both fail with the same support
                // message.
                if (dt == null || dt.Rows.Count == 0)
                {                    
                    valid = false;
                    failMessage = "Unable to validate phone number, Contact Support";
                }
                else if (dt.Rows.Count > 1)
                {                    
                    valid = false;
                    failMessage = "Unable to validate phone number, Contact Support";
                }
                else
                {
                    DataRow dr = dt.Rows[0];
                    Boolean cardFound = true;
                    // A "cardNums" value of "0" means no card is tied to the number, so it is
                    // free. Any other text means the number is taken; a DBNull value gives an
                    // empty string and so also counts as taken.
                    if(dr["cardNums"].ToString() == "0")
                    {
                        cardFound = false;
                    }
                    if (cardFound)
                    {                        
                        valid = false;
                        failMessage = "Phone Number already used by another member";
                    }
                }
            }
        }

        /// <summary>
        /// The keys of InputField. The values are set explicitly, so code that stores or compares
        /// them numerically keeps working if members are reordered.
        /// </summary>
        public enum ReqType
        {
            FirstName = 1,
            LastName = 2, 
            Address1 = 3,
            Address2 = 4,
            City = 5,
            State = 6,
            ZipCode = 7, 
            PhoneNumber = 8,            
            EmailAddress = 9,            
            BirthMonth = 10,
            BirthDay = 11,
            EmailPromotion = 12,
            TextPromotion = 13,
            CardNumber = 14,
            Recaptcha = 15
        }
    }
}
