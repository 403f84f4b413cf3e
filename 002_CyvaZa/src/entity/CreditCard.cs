/*
 * Holds card entry fields as strings and checks their form in VerifyCreditCardInfo, which returns
 * false rather than throwing on bad input.
 */
using System;

namespace CyvaZa.entity
{
    public class CreditCard
    {
        /// <summary>
        /// Starting every field as "" lets the empty checks in VerifyCreditCardInfo catch fields
        /// that were never filled.
        /// </summary>
        public CreditCard()
        {
            Numbers = "";
            Month = "";
            Year = "";
            Cvc = "";

            HolderName = "";
        }

        public string Numbers { get; set; }
        public string HolderName { get; set; }
        public string Month { get; set; }
        public string Year { get; set; }
        public string Cvc { get; set; }

        public bool VerifyCreditCardInfo()
        {
            if (Numbers == "" || Month == "" || Year == "" || Cvc == "" || HolderName == "")
            {
                    return false;
            }
            try
            {
                int month = 0, year = 0, cvc = 0;
                // Non-numeric values end the check here; for example, a Month of "Jan" fails to
                // parse and returns false.
                if (!int.TryParse(Month,out month) || 
                    !int.TryParse(Year, out year) || 
                    !int.TryParse(Cvc, out cvc))
                {
                    return false;
                }

                if (month < 1 || month > 12)
                {
                    //月份错误
                    return false;
                }
                // Since the current year is past 1990, this requires year to be at least the
                // current year. A two-digit "27" is read as 27 and rejected.
                if (year < 1990 || year < DateTime.Now.Year)
                {
                    //年份错误
                    return false;
                }
                // The length comes from the raw string, so "012" passes, while "12" parses but has
                // only two characters and is rejected.
                if (Cvc.Length != 3)
                {
                    //验证码是三位数字
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
