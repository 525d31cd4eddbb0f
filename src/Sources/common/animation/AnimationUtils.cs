using UnityEngine;
using DragonBones.Unity;

namespace Sources.common.animation {
    /*
     * Статический класс для обработки анимации
     */
    public static class AnimationUtils {

        /**
         * Создает унифицированный анимированный объект для таблицы
         * 
         * Параметры:
         * clip - объект анимации
         * parent - объект, в котором пораждается анимированный объект
         * prefabTableSprite - префаб, в котором есть все необходимые
         *                     объекты для работы с анимацией
         * someDepth - глубина объекта
         */
        public static TableObject createAnimationObjectOptimized (
            DragonBonesClip clip,
            GameObject parent,
            GameObject prefabTableSprite,
            int someDepth
        ) {

            var sprite = new FeatureSprite(clip, null);

            var newChildObject = NGUITools.AddChild(parent, prefabTableSprite);

            var nodeObject = newChildObject.gameObject.GetComponent<UTweenable>();

            var nodeSprite = newChildObject.GetComponent<TableSprite>();
            nodeSprite.spriteName = sprite;
            nodeSprite.depth = someDepth;

            var newAnimationObject = new TableObject(nodeObject, nodeSprite);

            return newAnimationObject;

        }

        /**
         * Запускает анимацию
         * 
         * Параметры:
         * sprite - спрайт, с которым связан объект дерегонбоунз,
         *          в котором свойства анимации.
         * 
         */
        public static void playAnimation(
            TableSprite sprite,
            Vector2 initialPos,
            int width,
            int height,
            bool isInfiniteMode = true,
            DragonBonesClip clip = null,
            CallbackVoid callback = null
        ) {

            var dragonBonesRenderer = sprite.getDragonBonesRenderer();
            var spriteSetName = sprite.spriteName;

            sprite.width = width;
            sprite.height = height;
            sprite.transform.localPosition = initialPos;
 
            if (dragonBonesRenderer != null && spriteSetName != null) {

                if (isInfiniteMode) {

                    dragonBonesRenderer.playInfiniteCurrentClip();

                } else {
                    
                    if (clip != null) {
                        dragonBonesRenderer.playClip(clip, 1, callback);
                    }

                }
  
            }

        }



    }
}
