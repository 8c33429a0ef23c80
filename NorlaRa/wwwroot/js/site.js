// NorlaRa: the newsletter sign-up and the traveller form post their data and show the JSON answers.
document.addEventListener('DOMContentLoaded', function () {
    var newsletter = document.getElementById('newsletter');
    newsletter.addEventListener('submit', function (event) {
        event.preventDefault();
        fetch(newsletter.action, { method: 'POST', body: new FormData(newsletter) })
            .then(function (response) { return response.json(); })
            .then(function (result) {
                document.getElementById('newsletter-result').textContent = result === 1 ? 'Subscribed, thank you.' : 'You are already subscribed.';
            });
    });
});

document.addEventListener('DOMContentLoaded', function () {
    var form = document.getElementById('traveler-form');
    if (!form) {
        return;
    }
    var list = document.getElementById('tourists');
    var message = document.getElementById('traveler-result');

    function showTourists(tourists) {
        list.innerHTML = '';
        tourists.forEach(function (tourist) {
            var row = list.insertRow();
            [tourist.firstName + ' ' + tourist.lastName, tourist.passportNumber, tourist.isChild ? 'Yes' : 'No'].forEach(function (text) {
                row.insertCell().textContent = text;
            });
            var button = document.createElement('button');
            button.type = 'button';
            button.textContent = 'Delete';
            button.dataset.tourist = tourist.touristID;
            row.insertCell().appendChild(button);
        });
    }

    form.querySelectorAll('button[data-submit]').forEach(function (button) {
        button.addEventListener('click', function () { form.SubmitType.value = button.dataset.submit; });
    });

    form.addEventListener('submit', function (event) {
        event.preventDefault();
        fetch(form.action, { method: 'POST', body: new FormData(form) })
            .then(function (response) { return response.json(); })
            .then(function (result) {
                if (result.isError) {
                    message.textContent = result.message;
                    return;
                }
                if (result.resultCode === 2) {
                    location.href = '/application/preview';
                    return;
                }
                var applicationID = result.result.length ? result.result[0].applicationID : form.ApplicationID.value;
                form.reset();
                form.ApplicationID.value = applicationID;
                showTourists(result.result);
                message.textContent = 'Traveller saved.';
            });
    });

    list.addEventListener('click', function (event) {
        var id = event.target.dataset.tourist;
        if (!id) {
            return;
        }
        fetch('/application/deletetourist', { method: 'POST', body: new URLSearchParams({ touristID: id, __RequestVerificationToken: form.__RequestVerificationToken.value }) })
            .then(function (response) { return response.json(); })
            .then(function (count) {
                if (count > 0) {
                    event.target.closest('tr').remove();
                }
            });
    });
});
