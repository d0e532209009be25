    #region

    using System;

    #endregion



namespace AccountHelper.Common
{
    /// <summary>
    /// 金额格式转换帮助类
    /// </summary>
    public static class MoneyHelper
    {
        /// <summary>
        /// Converts an amount to formal Chinese uppercase currency text. The sign is dropped and
        /// the value is rounded to two places (fen). The work is done on the whole number of fen,
        /// so at most 15 digits fit.
        /// </summary>
        public static string CmycurD(double num)
        {
            string str1 = "零壹贰叁肆伍陆柒捌玖"; //0-9所对应的汉字
            string str2 = "万仟佰拾亿仟佰拾万仟佰拾元角分"; //数字位所对应的汉字
            string str3 = ""; //从原num值中取出的值
            string str4 = "";
            //数字的字符串形式
            string str5 = ""; //人民币大写金额形式
            int i; //循环变量
            string ch1 = ""; //数字的汉语读法
            string ch2 = ""; //数字位的汉字读法
            int nzero = 0; //用来计算连续的零值是几个
            int temp; //从原num值中取出的值

            num = Math.Round(Math.Abs(num), 2);
            // Example: 1234.5 becomes "123450", six digits.
            str4 = ((long)Math.Round(num * 100)).ToString();
            int j = str4.Length;

            if (j > 15)
            {
                return "溢出";
            }

            // Keeps the last j unit characters so each digit lines up with its unit. For six
            // digits that is 仟佰拾元角分.
            str2 = str2.Substring(15 - j);

            for (i = 0; i < j; i++)
            {
                str3 = str4.Substring(i, 1);

                temp = Convert.ToInt32(str3);

                // Positions j-3, j-7, j-11 and j-15 line up with 元, 万, 亿 and the leading 万.
                if ((i != (j - 3)) && (i != (j - 7)) && (i != (j - 11)) && (i != (j - 15)))
                {
                    //当所取位数不为元、万、亿时

                    if (str3 == "0")
                    {
                        // Zeros write nothing but are counted, so the next nonzero digit gets a
                        // single 零 prefix however many zeros came before it.
                        ch1 = "";
                        ch2 = "";
                        nzero = nzero + 1;
                    }
                    else if (str3 != "0" && nzero != 0)
                    {
                        ch1 = "零" + str1.Substring(temp, 1);
                        ch2 = str2.Substring(i, 1);
                        nzero = 0;
                    }
                    else
                    {
                        ch1 = str1.Substring(temp, 1);
                        ch2 = str2.Substring(i, 1);
                        nzero = 0;
                    }
                }
                else
                {
                    //该位是万亿，亿，万，元位等关键位
                    if (str3 != "0" && nzero != 0)
                    {
                        ch1 = "零" + str1.Substring(temp, 1);
                        ch2 = str2.Substring(i, 1);
                        nzero = 0;
                    }
                    else if (str3 != "0" && nzero == 0)
                    {
                        ch1 = str1.Substring(temp, 1);
                        ch2 = str2.Substring(i, 1);
                        nzero = 0;
                    }
                    else if (str3 == "0" && nzero >= 3)
                    {
                        // A zero at a key unit after at least three zeros drops the unit as well,
                        // so an all-zero block of four leaves out its 万.
                        ch1 = "";
                        ch2 = "";
                        nzero = nzero + 1;
                    }
                    else
                    {
                        if (j >= 11)
                        {
                            ch1 = "";
                            nzero = nzero + 1;
                        }
                        else
                        {
                            ch1 = "";
                            ch2 = str2.Substring(i, 1);
                            nzero = nzero + 1;
                        }
                    }
                }
                // 亿 and 元 are always written, even when their digit is zero.
                if (i == (j - 11) || i == (j - 3))
                {
                    //如果该位是亿位或元位，则必须写上
                    ch2 = str2.Substring(i, 1);
                }
                str5 = str5 + ch1 + ch2;

                // 1234.5 gives 壹仟贰佰叁拾肆元伍角整, because its last digit (fen) is zero.
                if (i == j - 1 && str3 == "0")
                {
                    //最后一位（分）为0时，加上“整”
                    str5 = str5 + '整';
                }
            }


            // Zero, including any amount that rounds to zero, is replaced by 零元整.
            if (num == 0)
            {
                str5 = "零元整";
            }
            return str5;
        }
    }
}
