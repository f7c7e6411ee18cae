/*
 * Holds the text for the app's help screens and its login, privacy and troubleshooting messages,
 * all as fields of one class. Most fields are static readonly strings built once during type
 * initialization, and several are made by joining fields declared above them. Static fields are
 * initialized in textual order and a null string joins as empty, so moving a declaration can
 * silently drop text from another field. GPSFailureHelp and NetworkHelp are instance fields, so
 * their iOS or Android wording is picked by GalterenApplication.Device.IsIos() each time a
 * HelpStrings object is created. They can use AndroidWifi, which is declared later, because static
 * initializers finish before any instance initializer runs.
 */
using System;
using Plugin.LocalNotifications;
using Plugin.LocalNotifications.Abstractions;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace Galteren.Model

{
    /// <summary>
    /// Has no constructor of its own. The static members need no instance, while the two instance
    /// fields are filled in by the implicit constructor whenever an object is created.
    /// </summary>
    class HelpStrings
    {
        /// <summary>
        /// PrivacyPolicy reads this field during static initialization. It must stay declared above
        /// PrivacyPolicy; a field read before its own initializer runs is still null and would join
        /// as empty text.
        /// </summary>
        public static readonly string SupportWebsite = "www.vendor-support.example/contact.html";
        /// <summary>
        /// Also read by PrivacyPolicy, so the same ordering rule as SupportWebsite applies.
        /// </summary>
        public static readonly string SupportEmail = "Help@vendor-support.example";
        /// <summary>
        /// Evaluated once, when the class is first used. The app version is on the first line, and
        /// the platform name with its OS version follows after a \n. Being static readonly, it
        /// keeps that value for the rest of the process.
        /// </summary>
        public static readonly string Header = $"GALTEREN Version: {AppInfo.VersionString}\n" + 
            $"{DeviceInfo.Platform} Version: {DeviceInfo.VersionString}";
        /// <summary>
        /// Paragraphs are separated by two Environment.NewLine values, so the break sequence
        /// follows the running platform. Most fields below use the same pattern.
        /// </summary>
        public static readonly string LoginHelp = "Check with your home office to get the I.P. Address and Port Number. " +
                            "Your home office will also assign you a personal Username and Password." +
                            System.Environment.NewLine + System.Environment.NewLine +
                            "GALTEREN requires Internet Connectivity and Location Services." +
                            System.Environment.NewLine + System.Environment.NewLine +
                            "This means if GALTEREN cannot get connected to the back office or it cannot obtain a GPS location, " +
                            "you will have to do the visit on paper." +
                            System.Environment.NewLine + System.Environment.NewLine +
                            "Your agency should have a protocol for this.";

        /// <summary>
        /// Private base text shared by both schedule help fields. It must be declared above them,
        /// or they would be built while it is still null and lose all of its paragraphs.
        /// </summary>
        private static readonly string ScheduleScreenHelp =
                                "The Schedule Screen displays your list of scheduled visits for the week. " +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "The visits are ordered from newest date/time to latest.  You'll usually tap the first visit in the list. " +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "There may be more visits in the list than fit on the screen.  By dragging " +
                                "your finger up across the screen, you can scroll down to see the visits that couldn't fit." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "Tapping a visit in the list displays the Visit Screen , featuring that visit." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "Tapping the \"Employee\" toolbar button (top) displays reports containing information from the office about you.";

        /// <summary>
        /// Joins the base text, a blank line, and two more paragraphs for the Refresh and Search
        /// toolbar buttons.
        /// </summary>
        public static readonly string ScheduledVisitsHelp = ScheduleScreenHelp +
                            System.Environment.NewLine + System.Environment.NewLine +
                            "Tapping the Refresh toolbar button (top) refreshes the schedule." +
                            System.Environment.NewLine + System.Environment.NewLine +
                            "Tapping the Search toolbar button (top) displays the Search Screen. The Search Screen enables you to search for a patient by last name.";

        /// <summary>
        /// Refers to the same string as ScheduleScreenHelp, so it holds only the shared paragraphs
        /// and lacks the Refresh and Search text.
        /// </summary>
        public static readonly string UnscheduledVisitsHelp = ScheduleScreenHelp;

        /// <summary>
        /// Last-name search help in four paragraphs separated by blank lines. It contains no
        /// interpolated values.
        /// </summary>
        public static readonly string SearchHelp = "The Search Screen allows you to search for a patient by last name, in order to perform an unscheduled visit." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "You must enter the patient's last name EXACTLY." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "If there is only one patient with that last name, " +
                                "the visit screen is displayed. If there are more than one patient with that last name, a list of " +
                                "patients is displayed." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "Tapping a patient from the list displays the Unscheduled Visit Screen. The visit automatically uses today's date for the visit. You then perform the visit the same way as if it was as a scheduled visit.";

        /// <summary>
        /// The longest help text. Each numbered Arrive and Depart step is written as a tab plus
        /// text ending in a single NewLine, so the steps render as an indented list rather than
        /// separate paragraphs. Some paragraph breaks are "\n\n" literals and others are
        /// Environment.NewLine pairs.
        /// </summary>
        public static readonly string VisitHelp = "The Visit Screen displays a visit and its care plan.  You can only perform a visit scheduled for today." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "NOTE: if you accidentally arrived at the visit, you can cancel. From the " +
                                "visit screen, click cancel in the top-left corner. The visit appears on your schedule like before, and can be re-attempted." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "Tap the patient's phone number (top right), to call the patient." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "Tap the patient's address (just below the phone number) to display a map and directions to the address." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "When you arrive at the patient's home to perform a visit, you must inform GALTEREN by tapping the Arrive button." +
                                "Tapping the Arrive button causes GALTEREN to perform 3 steps: " + System.Environment.NewLine +
                                "\t 1) Get the back office's date and time." + System.Environment.NewLine +
                                "\t 2) Verify your location via GPS." + System.Environment.NewLine +
                                "\t 3) Inform your home office of your arrival." + System.Environment.NewLine +
                                "If any of these steps fail, you cannot use GALTEREN to perform the visit. Likely, you must use paper " +
                                "instead." + System.Environment.NewLine +
                                System.Environment.NewLine +
                                "Upon arriving successfully, the arrival time is displayed and task Yes/No buttons appear." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "Before you finish the visit, mark each task as Done or Not Done by tapping the Yes or No buttons." +
                                "  If you tap the No button you will be prompted for a reason that the task was not performed. Any task that was resolved with No will "+
                                "appear with No* if a reason was provided." +
                                System.Environment.NewLine +
                                "If your home office requires you to provide reasons for tasks not done, you cannot depart without providing a reason for each "+
                                "task resolved as not done." +
                                "The Done button will appear with *Done* if there are any tasks that were not done and reasons were provided." +
                                "Tap the Done button to see the reasons." +
                                "\n\nA '+' appears to the right of the Yes and No buttons. Tapping the '+' opens the Explanation page where you " +
                                "can enter additional text about the task." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "If you have any comments to send to the office, tap the Comment toolbar button (top) to display the Comment Screen." +
                                "If the office entered a comment for the care plan the buttom will appear with *Comment*.  This is useful if there is " +
                                "a gate code." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "If your home office requires you to collect the patient's signature, tap the Sign toolbar button (top) to display the Signature Screen." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "When the visit is complete and it's time to depart, inform GALTEREN by tapping the Depart button." +
                                "Tapping the Depart button causes GALTEREN to perform 2 steps (similar to arriving): " + System.Environment.NewLine +
                                "\t 1) Verify your location via GPS." + System.Environment.NewLine +
                                "\t 2) Inform your home office of your departure, which verifies the visit as complete." + System.Environment.NewLine +
                                "Unlike arriving, step 2) can fail initially. The completed visit will be stored in your phone until it " +
                                "communicates with your home office (for example, when you login or refresh your schedule)." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "If your patient has no tasks, only the arrival date/time/position and departure date/time/position are " +
                                "recorded. If the signature or comment are entered, they will also be recorded." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "If your patient has at least one task and it's marked Not Done ('No'), you must add a comment to the visit explaining why you did not do anything, such as \"the patient was not home\".";

        /// <summary>
        /// Written as one literal with \r\n\r\n between paragraphs, so its line breaks are the same
        /// on every platform, unlike the fields built from Environment.NewLine.
        /// </summary>
        public static readonly string CommentHelp = "The Comment screen serves 2 purposes:\r\n\r\n1.  To show the Care Plan Comment that contains additional information about caring for the patient besides tasks.\r\n\r\n2.  To allow you to write a comment about the visit or patient that the office needs to know.  You cannot write a comment unless you are currently performing a visit.\r\n\r\nA comment is not required to complete the visit, unless all your tasks are marked 'Not Done'.";

        /// <summary>
        /// The only field that interpolates TelevisitConst. Its question list reads "&lt;first&gt;,
        /// and &lt;second&gt; and &lt;third&gt;.", so changing those constants changes this text
        /// too. They are compile-time constants, so their declaration order raises no
        /// initialization concern.
        /// </summary>
        public static readonly string SignatureHelp = "The Signature Screen captures the patient's signature.  The signature demonstrates " +
                                "the patient was seen during the visit.  It does not indicate that the tasks were completed during the visit." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "To save and return to the Visit Screen, tap the button at the top left of the screen." +
                                System.Environment.NewLine +
                                "To clear the signature, tap the 'clear' text at the top right of the screen on the signature pad." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "Electronically Verified Visits (EVV) mandates that the service questions be asked:" +
                                System.Environment.NewLine +
                                $"{TelevisitConst.EvvPatientAgreesWithService}, and {TelevisitConst.EvvPatientAgreesWithTimeOfService} and " +
                                $"{TelevisitConst.EvvPatientIsWillingAndAbleToProvideSignature}." +
                                System.Environment.NewLine +
                                "EVV visits also have the option of capturing a voice signature. If a voice signature is captured, the button becomes *Voice Signature*." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "If the office is configured to be EVV and any of those questions are unchecked, you will be prompted for a reason why " +
                                "and you will not be allowed to depart until you do." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "If the office is configured to require the patient's signature, the patient must either provide a signature or uncheck " +
                                "the checkbox - Patient is willing and able to provide signature." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "If Patient is willing and able to provide signature is unchecked, you will be prompted to provide a reason." +
                                "Possible reasons are the patient is sleeping, the patient's writing hand is injured, or the patient has no hands.";

        /// <summary>
        /// Help for the response-picker page: plain text with blank-line breaks between paragraphs.
        /// </summary>
        public static readonly string TaskResponsesHelp = "The Select Task Response(s) page allows you to select custom phrases that your agency has provided." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "A task that has been resolved as Yes has different responses than a task that has been resolved as No." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "You can select more than 1 response and it will be added to that task." +
                                System.Environment.NewLine + System.Environment.NewLine +
                                "To remove the selection, go back to the Explanation page and use the Clear button or use the keyboard to delete the text.";

        /// <summary>
        /// A short notice made of two sentences joined by a blank line.
        /// </summary>
        public static readonly string ReasonsHelp = "The Resolved with Reason page allows you to see what explanations you have provided for the EVV questions or the tasks not done." +
                    System.Environment.NewLine + System.Environment.NewLine +
                    "It does not allow you to change them.";

        /// <summary>
        /// Uses literal \n\n breaks rather than Environment.NewLine.
        /// </summary>
        public static readonly string QuestionAnswerHelp = "The Explanation page allows you to provide a reason why any EVV questions were unchecked or why a specific task was not done. It also allows you to add information about a task that was answered with Yes." +
                    "\n\nAn asterisk appears on the Yes* or No* button when there is text entered for that task.\n\nTapping the Select Phrase for Response button takes you to a list of responses that are configured for your agency.";

        /// <summary>
        /// Each reason and each tip is prefixed with \t and ended with \n, giving an indented list
        /// under each heading. The extra \n before "In the future" leaves a blank line between the
        /// two lists.
        /// </summary>
        public static readonly string AutoDepartHelp = "The visit has automatically ended due to one of the following reasons:\n" +
                    "\tGPS Failure\n" +
                    "\tPhone was detected as leaving visit range\n" +
                    "\tPhone was detected as having critically-low power\n" +
                    "\tThe visit was sent to the server and has been recorded. " +
                    "If information was unentered, please record it manually. To confirm the visit's legitimacy, you may wish to acquire an on-paper patient signature.\n" +
                    "\nIn the future, be sure to:\n" +
                    "\tKeep GPS enabled.\n" +
                    "\tRemain within range of the visit. If you need to leave, you may wish to manually complete and depart or leave your phone behind.\n" +
                    "\tBring a car or wall charger with you and keep your phone charged at all times.";

        /// <summary>
        /// An instance field whose whole tail after the shared opening is one parenthesized
        /// conditional, so exactly one platform block is appended. The iOS block lists settings
        /// paths and app-closing steps. The Android block lists settings paths, then AndroidWifi,
        /// then its own closing steps. The choice is made when the object is constructed, so an
        /// object created once keeps the same text.
        /// </summary>
        public readonly string GPSFailureHelp = "GALTEREN requires GPS, which means the phone's Location Services " +
                     "must be turned on. The phone's Location Service is the master switch for all apps. It is not enough to " +
                     "have the location turned on for the GALTEREN app." +
                     "\n\nIf you do not want other apps to use your location, you must find that App in your settings and then turn location off for that app.\n\n" +
                    "GPS failed to start up. Please Check the Following:\n" +
                    "\nIf you denied location privileges previously, you will need to allow them manually in settings." +
                    (GalterenApplication.Device.IsIos() ?
                        "\n\nFor iphones:" +
                        "\n\nThis can be done by going to " +
                    "Settings -> Privacy -> " +
                    "Location Services and turn Location on.\n" +
                    "Additionally, you can check Settings -> GALTEREN -> Location and then set Location to 'Always' or 'While Using the App'" +

                    "\n\nIf that does not work,\n" +
                    "\tClose GALTEREN: On older phones get a list of open apps by double clicking the Home button, find GALTEREN, and flick up the GALTEREN app. For newer phones, " +
                    "swipe up from the bottom of edge of the screen, find GALTEREN in the displayed apps and swipe up." +

                    "\n\tRestart your phone and then restart GALTEREN." :

                        "\n\nFor Android phones:" +
                        "This can be done by going to  Settings -> Location, or Settings -> Connections -> Location." +
                        "\nTurn Location on and tap on the text directly beneath it." +
                        "\nMake sure the Location method is High Accuracy. Some older phones may not have this." +
                        "\n\nAdditionally, you can check Settings -> Applications, find GALTEREN and tap it, and scroll to Permissions and make sure Location is listed." +
                        "\nIf it is not listed, tap on the text directly beneath permissions and turn Location on." +
                        "\n\nAndroid phones require Wi-Fi to get a location." +
                        AndroidWifi +

                    "\n\nIf that does not work,\n" +
                    "\tClose GALTEREN by listing the open apps, finding GALTEREN and tapping the X in the upper right corner." +

                    "\n\tRestart your phone and then restart GALTEREN.");


        /// <summary>
        /// Shared Android Wi-Fi advice, appended by GPSFailureHelp and by the Android branch of
        /// NetworkHelp. Both read it from instance initializers, so declaring it after
        /// GPSFailureHelp does no harm.
        /// </summary>
        public static readonly string AndroidWifi =
            "\n\nSettings -> Wi-Fi, or Settings -> Connections -> Wi-Fi. Most Android phones cannot get a location without Wi-Fi. " +
            "\n\nHowever, some Wi-Fi's restrict access to create socket connections, and you might have to disconnect from that Wi-Fi." +
                        "If your phone has Improve Accuracy, turn on Wi-Fi Scanning as this could really help. " +
                        "If your phone has Advanced Wi-Fi settings, consider Smart network options.  Android prioritizes the use of " +
                        "Wi-Fi first whenever possible, even if the Wi-Fi is unstable. Consider turning Smart Network Options on to switch to a mobile network to access the internet." +
                        "Also, consider Wi-Fi Advanced switch to mobile data on.";




        /// <summary>
        /// A mutable public instance field that begins with two line breaks, so text appended after
        /// other text starts a new paragraph. Between steps 1 and 2 it inserts either a one-line
        /// iOS Wi-Fi hint or the whole AndroidWifi text, chosen when the object is constructed.
        /// </summary>
        public string NetworkHelp = System.Environment.NewLine + System.Environment.NewLine +
                    "If you're having network issues, here are some steps to solve the problem: " +
                    System.Environment.NewLine + "1. Turn your Wi-Fi on.  Your phone may need to connect to a Wi-Fi; some phones do not." +
                    System.Environment.NewLine + "If you are connection to a Wi-Fi that restricts access to create socket connections, you will have to disconnect " +
                                 "from that Wi-Fi." +

                    (GalterenApplication.Device.IsIos() ? "\n\nSettings -> Wi-Fi, make sure it is turned on." : AndroidWifi) +

                    System.Environment.NewLine + System.Environment.NewLine +
                    "Then wait at least 5 seconds before trying again." +
                    System.Environment.NewLine +
                    "2. Verify that the port and IP you've entered are correct for your office." +
                    System.Environment.NewLine +
                    "3. Check that you do not have airplane mode enabled. This usually looks like an airplane icon at the top of your screen." +
                    System.Environment.NewLine +
                    "4. Ask your office if the FenveRex Exchange Server is configured and running.";

        /// <summary>
        /// Built from SupportEmail and SupportWebsite, both initialized above it. Section headings
        /// sit on their own lines; body lines are indented with two spaces and the contact entries
        /// with four.
        /// </summary>
        public static readonly string PrivacyPolicy =
                    "What Information does GALTEREN collect?" + System.Environment.NewLine +
                    "  GALTEREN collects a record of your GPS Location during visits." + System.Environment.NewLine +
                    "It may collect a voice recording instead of a written signature of the client." + System.Environment.NewLine +
                    "What does GALTEREN do with this information?" + System.Environment.NewLine +
                    "  GALTEREN will forward this record to your employer's server (specified by the IP and Port on the log-in page)." +
                    System.Environment.NewLine + System.Environment.NewLine +
                    "How does GALTEREN protect this information?" + System.Environment.NewLine +
                    "  GALTEREN uses encryption to transmit your GPS Records." + System.Environment.NewLine +
                    "  When GALTEREN turns off, all GPS records are lost." +
                    System.Environment.NewLine + System.Environment.NewLine +
                    "Does GALTEREN disclose this information to any other companies?" + System.Environment.NewLine +
                    "  No, GALTEREN does not disclose this information to anyone besides your employer." +
                    System.Environment.NewLine + System.Environment.NewLine +
                    System.Environment.NewLine +
                    "GALTEREN Privacy Policy Only" + System.Environment.NewLine +
                    "  This Privacy Policy applies only to your usage of the GALTEREN application and not to information collected by other Fenverex services." +
                    System.Environment.NewLine + System.Environment.NewLine +
                    "Your Consent" + System.Environment.NewLine +
                    "  By Signing into this application, you consent to the above specified usage of your information." + System.Environment.NewLine +
                    System.Environment.NewLine +
                    "Changes to GALTEREN Privacy Policy" + System.Environment.NewLine +
                    "  Changes to GALTEREN Privacy Policy will be shown on this page." +
                    System.Environment.NewLine + System.Environment.NewLine +
                    "Contact" + System.Environment.NewLine +
                    "  For any questions regarding the privacy policy or this software, contact us at: " + System.Environment.NewLine +
                    "    Email: " + SupportEmail + System.Environment.NewLine +
                    "    WebSite: " + SupportWebsite;

        /// <summary>
        /// Help for the vitals screen: five paragraphs separated by blank lines, built with
        /// Environment.NewLine.
        /// </summary>
        public static readonly string VitalsHelp = "Use this screen to enter the patient's vital signs." +
                        System.Environment.NewLine + System.Environment.NewLine +
             "If you didn't measure a particular vital sign, check the 'Not Measured' checkbox." +
             System.Environment.NewLine + System.Environment.NewLine +
             "If the vital sign text shows up in red, it is missing required information or needs to be checked 'Not Measured'." +
             System.Environment.NewLine + System.Environment.NewLine +
             "If no vital signs were taken, the vital signs comment is required. The vital signs comment can be entered using your phone's voice-to-text. This option will look like a microphone on the virtual keyboard." +
             System.Environment.NewLine + System.Environment.NewLine +
             "The screen is scrollable. If you do not see the full screen, try scrolling down by swiping.";

        /// <summary>
        /// Uses literal \r\n like CommentHelp. The final paragraph ends with a single \r\n instead
        /// of a blank line.
        /// </summary>
        public static readonly string PatientHelp = "The Patient Features screen allows you to get specific reports for the patient of this visit and to send messages to the office.\r\n\r\n" +

            "The Face Sheet report contains information gathered and entered on behalf of the patient at the time of referral.\r\n\r\n" +

            "The Schedule report displays the patient's schedule for the next 7 days.\r\n\r\n" +

            "The Show Messages feature displays the RS Messages sent to you in the last 7 days.  Messages are not stored on the phone.\r\n";

        /// <summary>
        /// Same layout as PatientHelp, with one extra paragraph for the payroll report.
        /// </summary>
        public static readonly string EmployeeHelp = "The Employee Features screen allows you to get specific reports about yourself and to send messages to the office.\r\n\r\n" +

            "The Face Sheet report contains your demographic information, tracking items, specific pay rates, attributes, skills, and availability.\r\n\r\n" +

            "The Schedule report displays your schedule for the next 7 days.\r\n\r\n" +

            "The Payroll report shows the regular, overtime, and premium/holiday rate hours that you were paid for the last 2 weeks.\r\n\r\n" +

            "The Show Messages feature displays the RS Messages sent to you in the last 7 days.   Messages are not stored on the phone.\r\n";


        /// <summary>
        /// One short paragraph with no line breaks.
        /// </summary>
        public static readonly string PdfViewerHelp = "This is a PDF viewer that displays PDF documents.  These documents cannot be edited, and cannot be saved.  They are for viewing purposes only.";

        /// <summary>
        /// Explains how the recipient list depends on the employee's skill level. Paragraphs end in
        /// literal \r\n\r\n, but the two skill-level lines are joined by a single \r\n so they stay
        /// together.
        /// </summary>
        public static readonly string MessageToOfficeHelp = "This screen allows you to send an RsMessage to the office.\r\n\r\n" +

            "Recipients are users of the FenveRex Office software application with the Miscellaneous Permits #5 Access FenveRex Messaging & #6 GALTEREN Message Recipient.\r\n\r\n" +

            "If you are a skilled employee, the recipient list consists of other FenveRex users with Miscellaneous Permit #5.\r\n" +
            "If you are an unskilled employee, the recipient list consists of those FenveRex users with Miscellaneous Permit #6.\r\n\r\n" +

            "If there are are no users with these permits, you cannot send an RsMessage.  Contact your agency's administrator and ask them to configure users with these permits.\r\n\r\n" +

            "You must select a recipient and add some message text. You can select more than one recipient. Tap the Send button to send the message.\r\n\r\n" +

            "If you tapped on an existing message, the recipient list is pre-populated with the sender to make it easier to reply.\r\n";

        /// <summary>
        /// Help for the message list: four paragraphs with literal \r\n\r\n breaks.
        /// </summary>
        public static readonly string RsMessagesHelp = "This screen allows you to see RS Messages sent to you in the last 7 days.\r\n\r\n" +

            "Tap on the message to see more text and to reply. Once a message has been opened/read, an eye/O symbol appears to the left of the message.\r\n\r\n" +

            "The Compose feature allows you to send a new RsMessage to the office.\r\n\r\n" +

            "The Rs Messaging feature is available on the Employee option on the Schedule screen as well as the Patient option on the Visit screen.\r\n";

        /// <summary>
        /// The silence and duration limits quoted here are literal text, not values read from any
        /// setting, so they do not follow changes made elsewhere.
        /// </summary>
        public static readonly string VoiceSignatureHelp = "This screen allows you to record a voice signature.\r\n\r\n" +

            "Tap on the Record button and have the patient state his or her name. The recording will stop after 2 seconds of silence or after 15 seconds of recording.\r\n\r\n" +

            "Tap on the Stop Recording button to stop right away.\r\n\r\n" +

            "Tap on the Delete button to delete the recording.\r\n";

        /// <summary>
        /// Photo-screen steps in four paragraphs; each ends in \r\n\r\n except the last, which ends
        /// in a single \r\n.
        /// </summary>
        public static readonly string TakePhotoHelp = "This screen allows you to take a picture.\r\n\r\n" +

            "Tap on the Take Photo button and use the phone's camera to take a picture. You have the opportunity to 'Retry' or 'OK' the photo.\r\n\r\n" +

            "You must enter a comment about the picture before you can tap the Send Photo button.\r\n\r\n" +

            "If you do not want to send the photo, just tap the Exit button.\r\n";
    }
}
