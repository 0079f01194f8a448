/*
 * Holds the display text of the app in three languages, each as a JSON object string under the
 * same set of keys. `MainPage` deserializes one of them, chosen by culture, and reads properties
 * by key name. The keys must therefore match exactly across all three tables.
 */
namespace CynoRen
{
    class lang
    {
        /// <summary>
        /// Every member is static, so this instance constructor does nothing, and callers use the
        /// fields through the class name.
        /// </summary>
        public lang()
        {
        }

        /// <summary>
        /// English table, written as an escaped C# string, so each inner quote is `\"`. Besides
        /// `StartUnlock`, `Hints` and `P1R1` to `P1R4`, it holds keys grouped as `P2`, `P3` and
        /// `P4` plus button words. `MainPage` does not read those other keys. Adding or renaming a
        /// key means changing all three tables.
        /// </summary>
        public static string ENLangJson = "{\"StartUnlock\":\"Unlock My Account\",\"Hints\":\"Note:\",\"P1R1\":\"Before going through the authentication process, please confirm:\",\"P1R2\":\"- You have successfully registered an account\",\"P1R3\":\"- Your phone can receive SMS message\",\"P1R4\":\"- Your phone is connected to a stable network\",\"Account\":\"Account\",\"LoginAccount\":\"Login Account\",\"Request\":\"Request One-Time Password\",\"P2R1\":\"After sending the Request, you will receive a six number verification code SMS\",\"P2R2\":\"Please keep the SMS verification code and enter the verification code in the future\",\"RequestFail\":\"Request Failed\",\"VerifyCode\":\"One-Time Password (OTP)\",\"EnterVerification\":\"Enter your verification code\",\"Change\":\"Change\",\"Verify\":\"Verify\",\"P3R1\":\"- Please enter the phone verification code, and tap [Verify]\",\"P3R2\":\"- If you do not receive a verification cade or you want to change the account you would like to login, please tap [Change]\",\"P3R3\":\"Invalid Verification Code\",\"OK\":\"OK\",\"P4R1\":\"You have successfully unlocked your account. Please open and login the trading platform in  5 minutes. \",\"Finish\":\"Finish\",\"Back\":\"Back\",\"P4R2\":\"- If you would like to unlock another account, please tap [Back]\",\"P4R3\":\"- If you tap [Back], the account you just unlocked will then be locked again.\"}";
        /// <summary>
        /// Traditional Chinese table, chosen when the culture name contains both "traditional" and
        /// "chinese". It has the same keys as the English table.
        /// </summary>
        public static string TCLangJson = "{\"StartUnlock\":\"開始解鎖\",\"Hints\":\"提示\",\"P1R1\":\"在啟動Eddid賬戶登入解鎖程序之前, 請閣下注意以下需要:\",\"P1R2\":\"- 閣下Eddid賬戶已完成註冊\",\"P1R3\":\"- 賬戶登記之電話號碼可以接收SMS短訊\",\"P1R4\":\"- 已連接穩定的網絡\",\"Account\":\"帳戶\",\"LoginAccount\":\"登入帳戶\",\"Request\":\"請求驗證碼\",\"P2R1\":\"閣下在申請發送請求後，將會收到六位數字的SMS驗證短訊\",\"P2R2\":\"請閣下保留該SMS驗證碼，並在以後輸入該驗證碼\",\"RequestFail\":\"請求失敗\",\"VerifyCode\":\"驗證碼\",\"EnterVerification\":\"SMS驗證碼\",\"Change\":\"更改\",\"Verify\":\"解鎖賬戶\",\"P3R1\":\"- 請閣下輸入SMS驗證碼, 並按下[解鎖賬戶]\",\"P3R2\":\"- 如閣下未能收到SMS驗證碼或需要更改登入賬戶, 請按[更改]\",\"P3R3\":\"驗證碼錯誤\",\"OK\":\"確認\",\"P4R1\":\"閣下已成功解鎖賬戶, 請於5分鐘內, 開啟外匯交易平台及完成後續登入程序\",\"Finish\":\"完成\",\"Back\":\"返回\",\"P4R2\":\"- 如欲解鎖其他賬戶, 請按[返回]再次進行解鎖程序\",\"P4R3\":\"- 如閣下按下[返回], 是次賬戶將會再次鎖定\"}";
        /// <summary>
        /// Simplified Chinese table, used for any other Chinese culture name. These fields are not
        /// readonly, so code that assigns them before `MainPage` is built changes the text shown.
        /// </summary>
        public static string SCLangJson = "{\"StartUnlock\":\"开始解锁\",\"Hints\":\"提示\",\"P1R1\":\"在启动Eddid账户登入解锁程序之前, 请阁下注意以下需要:\",\"P1R2\":\"- 阁下Eddid账户已完成注册\",\"P1R3\":\"- 账户登记之电话号码可以接收SMS短讯\",\"P1R4\":\"- 已连接稳定的网络\",\"Account\":\"帐户\",\"LoginAccount\":\"登录帐户\",\"Request\":\"请求验证码\",\"P2R1\":\"阁下在申请发送请求后，将会收到六位数字的短信验证短讯\",\"P2R2\":\"请阁下保留该SMS验证码，并在以后输入该验证码\",\"RequestFail\":\"请求失败\",\"VerifyCode\":\"验证码\",\"EnterVerification\":\"SMS验证码\",\"Change\":\"更改\",\"Verify\":\"解锁账户\",\"P3R1\":\"- 请阁下输入SMS验证码, 并按下[解锁账户]\",\"P3R2\":\"- 如阁下未能收到SMS验证码或需要更改登入账户, 请按[更改]\",\"P3R3\":\"验证码错误\",\"OK\":\"确认\",\"P4R1\":\"阁下已成功解锁账户, 请于5分钟内, 开启外汇交易平台及完成后续登入程序\",\"Finish\":\"完成\",\"Back\":\"返回\",\"P4R2\":\"- 如欲解锁其他账户, 请按[返回]再次进行解锁程序\",\"P4R3\":\"- 如阁下按下[返回], 是次账户将会再次锁定\"}";

    }
}
