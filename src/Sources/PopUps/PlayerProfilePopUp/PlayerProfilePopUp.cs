/*
 * Profile popup that shows the player's short id, names and farm level progress, with buttons that
 * open other flows. The name, farm and pet buttons open ChangePlayerNamePopUp with
 * updateNameAndFarmLabel as its callback, so the labels refresh after an edit. The language, reset
 * and avatar buttons hide this popup first and then open their own flow. The photo button and the
 * avatar button both lead to the avatar picker.
 */
using Sources.Builder.FarmLevel;
using Sources.PopUps.PlayerAvatarPopUp;
using UnityEngine;

namespace Sources.PopUps.PlayerProfilePopUp {
    public class PlayerProfilePopUp : PopUp {
        public GGButton changePlayerNameButton;
        public GGButton changeFarmTitleButton;
        public GGButton changePetNameButton;
        public GGButton playerAvatarButton;
        public CandyButton changeLanguageButton;
        public CandyButton resetButton;
        public CandyButton changePlayerPhoto;
        public CandyLabel idLabel;
        public CandyLabel nameLabel;
        public CandyLabel farmTitleLabel;
        public CandyLabel petNameLabel;
        public UI2DSprite farmProgressBar;
        public CandyLabel farmLevelExperienceLabel;
        public UIProgressBar farmExperienceProgress;

        void Start() {
            title = Translation._("Profile");
            // Only the first eight characters of the player id are shown; Substring throws if the
            // id is shorter than eight.
            idLabel.text = Translation._("My ID:") + " " + Api.Instance.currentPlayer.playerId.Substring(0, 8);
            changeFarmTitleButton.signalOnClick.AddListener(onChangeFarmNameClick);
            changePlayerNameButton.signalOnClick.AddListener(onChangeNameClick);
            changePetNameButton.signalOnClick.AddListener(onChangePetNameClick);
            changeLanguageButton.signalOnClick.AddListener(onLanguageClick);
            resetButton.signalOnClick.AddListener(onResetProgress);
            changePlayerPhoto.signalOnClick.AddListener(onChangePlayerPhoto);
            playerAvatarButton.signalOnClick.AddListener(onChangePlayerPhoto);

            updateNameAndFarmLabel();
            setFarmLevelProgress(FarmLevelManager.Instance.getNextLevelExperience());
        }

        private void setFarmLevelProgress(FarmLevelInfo farmLevelInfo) {
            if (farmLevelInfo.hasNextLevel) {
                farmLevelExperienceLabel.text = farmLevelInfo.currentLevelExperience + "/" +
                                                farmLevelInfo.nextLevelExperience;

                // The 100f keeps the division in float. For example, 150 of 600 gives 25 percent,
                // so the bar is set to 0.25.
                float percents = 100f * farmLevelInfo.currentLevelExperience / farmLevelInfo.nextLevelExperience;
                farmExperienceProgress.value = percents / 100;
            } else {
                // At the last level there is nothing to reach, so the label shows the raw
                // experience and the bar is full.
                farmLevelExperienceLabel.text = farmLevelInfo.currentLevelExperience.ToString();
                farmExperienceProgress.value = 1;
            }
        }

        void onChangeNameClick() {
            ChangePlayerNamePopUp.createPopUp(GameScene.activeScene, ChangePlayerNamePopUp.Mode.ChangeNickname,
                updateNameAndFarmLabel);
        }

        void onChangeFarmNameClick() {
            ChangePlayerNamePopUp.createPopUp(GameScene.activeScene, ChangePlayerNamePopUp.Mode.ChangeFarmName,
                updateNameAndFarmLabel);
        }

        void onChangePetNameClick() {
            ChangePlayerNamePopUp.createPopUp(GameScene.activeScene, ChangePlayerNamePopUp.Mode.ChangePetName,
                updateNameAndFarmLabel);
        }

        void onLanguageClick() {
            hide();
            LanguageSettingPopUp.LanguageSettingPopUp.createPopUp(GameScene.activeScene);
        }

        void onResetProgress() {
            hide();
            // Passes an empty completion callback, because this popup has already hidden itself.
            ResetProgressRoute.startResetProgressRoute(GameScene.activeScene, () => {});
        }

        /// <summary>
        /// Null or empty player fields fall back to translated defaults, so a label is never left
        /// blank.
        /// </summary>
        private void updateNameAndFarmLabel() {
            string name = Api.Instance.currentPlayer.dialogName;
            if (string.IsNullOrEmpty(name)) {
                name = Translation._("Friend");
            }

            nameLabel.text = name;

            string farm = Api.Instance.currentPlayer.farmName;
            if (string.IsNullOrEmpty(farm)) {
                farm = Translation._("Granny's Farm");
            }

            farmTitleLabel.text = farm;

            string pet = Api.Instance.currentPlayer.petName;
            if (string.IsNullOrEmpty(pet)) {
                pet = Translation._("Dog");
            }

            petNameLabel.text = pet;
        }

        private void onChangePlayerPhoto() {
            hide();
            PlayerAvatarPopUp.PlayerAvatarPopUp.createPopUp(GameScene.activeScene);
        }

        public static void createPopUp(GameScene parent, Callback<PlayerProfilePopUp> callback) {
            openPopUp(parent, "PlayerProfilePopUp", callback);
        }
    }
}
